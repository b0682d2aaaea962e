/*
 * Draggable UI image that follows the pointer while dragged. On release it either calls Add on the
 * ImageFire1 set through SetTarget and hides itself, or snaps back to its starting anchored
 * position. GuideCtrl is told when a drag begins, and when a drag ends without a target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TeldeVio;
using UnityEngine.UI;

public class ImageFire2 : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
{
    private bool isDraging;

    private Vector3 dragPos;

    private ImageFire1 imageFire1;
    private Image image;
    private Vector2 pos;

    private RectTransform rectTransform;

    public bool IsDraging => isDraging;

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDraging = true;
        // Turning off raycasts while dragging lets objects under the pointer receive enter and
        // exit events instead of this image.
        image.raycastTarget = false;

        GuideCtrl.Ins.BeginDrag();
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.enterEventCamera, out dragPos);
        this.transform.position = dragPos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDraging = false;
        if (imageFire1 != null)
        {
            Debug.Log("合成宝石");
            imageFire1.Add();
            this.gameObject.SetActive(false);
            return;
        }
        else
        {
            // Restores the position captured in Awake and re-enables raycasts so the image can be
            // dragged again.
            rectTransform.anchoredPosition = pos;
            image.raycastTarget = true;
        }

        GuideCtrl.Ins.EndDrag();
    }

    public Vector2 GetStartP => pos;

    private void Awake()
    {
        image = GetComponent<Image>();

        rectTransform = GetComponent<RectTransform>();
        pos = rectTransform.anchoredPosition;
    }

    public void SetTarget(ImageFire1 target)
    {
        imageFire1 = target;
    }
}
