/*
 * Draggable water icon that follows the pointer while dragged. When it is released over a slot set
 * through SetTarget, it copies its sprite into that slot's Image, hides itself and broadcasts
 * WaterTowerLv1. Released anywhere else, it returns to the anchored position captured in Awake.
 * ImageTowerPos2 sets and clears the target during the drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TeldeVio;

public class ImageWater : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
{
    private RectTransform rectTransform;
    private GameObject target;
    private Image image;
    private Vector2 pos;
    private bool isDraging;

    private Vector3 dragPos;

    public Vector2 GetStartP => pos;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        pos = rectTransform.anchoredPosition;
        image = GetComponent<Image>();
    }

    public void SetTarget(GameObject target)
    {
        this.target = target;
    }

    public bool IsDraging => isDraging;

    public void OnDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.enterEventCamera, out dragPos);
        this.transform.position = dragPos;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDraging = true;
        // Raycasts are off during the drag so the slot under the pointer, not this icon, gets the
        // enter and exit events.
        image.raycastTarget = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDraging = false;
        if (target != null)
        {
            Debug.Log("生成一个1级的水元素塔");
            // image is still readable after deactivation. The slot shows the dragged sprite
            // before WaterTowerLv1 is broadcast.
            this.gameObject.SetActive(false);
            // The target must carry an Image component, or GetComponent yields nothing to assign
            // the sprite to.
            target.GetComponent<Image>().sprite = image.sprite;
            EventCenter.Ins.BroadCast(EventType.WaterTowerLv1);
            return;
        }
        rectTransform.anchoredPosition = pos;
        image.raycastTarget = true;
    }
}
