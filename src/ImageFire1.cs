/*
 * Drives a gem image that takes part in a merge-and-drag tutorial with its sibling ImageFire2.
 * While that sibling is being dragged, the pointer entering or leaving this gem sets or clears it
 * as the sibling's target. After Add merges the gems, this gem shows its level-2 art and can be
 * dragged. Dropping it while a target is set hides this gem, copies its sprite onto the target and
 * broadcasts guidePanel_step3CanDrag. Otherwise it snaps back to the position it held in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TeldeVio;
public class ImageFire1 : MonoBehaviour, IPointerEnterHandler,IPointerExitHandler,IDragHandler,IBeginDragHandler,IEndDragHandler
{
    private ImageFire2 imageFire2;
    private GameObject level1;
    private GameObject level2;
    /// <summary>
    /// Stays false until Add, so every drag handler returns at once before the merge.
    /// </summary>
    private bool canDrag;
    private RectTransform rectTransform;
    private GameObject target;
    private Image image;
    /// <summary>
    /// Position saved in Awake. It is the snap-back point and GuidePanel's drag-hand start.
    /// </summary>
    private Vector2 pos;
    private bool isDraging = false;
    private Vector3 dragPos;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (imageFire2.IsDraging)
        {
            imageFire2.SetTarget(this);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (imageFire2.IsDraging)
        {
            imageFire2.SetTarget(null);
        }
    }

    public RectTransform GetRect
    {
        get { return rectTransform; }
    }
    public Vector2 GetStartP
    {
        get { return pos; }
    }

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        imageFire2 = transform.parent.Find("Image_Fire2").GetComponent<ImageFire2>();
        level1 = transform.Find("Image_1").gameObject;
        level2 = transform.Find("Image_2").gameObject;
        level2.SetActive(false);
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        pos = rectTransform.anchoredPosition;
    }

    public void Add()
    {
        Debug.Log("合成了宝石");
        level1.SetActive(false);
        level2.SetActive(true);
        canDrag = true;
        EventCenter.Ins.BroadCast(TeldeVio.Event.soundPanel_backgroundSound);
        EventCenter.Ins.BroadCast<Vector3>(TeldeVio.Event.helperEffect_Create, transform.position);

    }

    public void SetTarget(GameObject target)
    {
        this.target = target;
    }

    public bool IsDraging
    {
        get { return isDraging; }
    }

    public void OnDrag(PointerEventData eventData)
    {

        if (!canDrag)
        {
            return;
        }
        // Turns the screen point into a world point on this rect's plane, using the camera of the
        // event.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.enterEventCamera, out dragPos);
        rectTransform.position = dragPos;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!canDrag)
        {
            return;
        }
        isDraging = true;
        // Turning raycasts off while dragging lets the pointer reach what lies under the gem.
        image.raycastTarget = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!canDrag)
        {
            return;
        }
        isDraging = false;
        if (target != null)
        {
            Debug.Log("生成一个2级的火焰塔");
            EventCenter.Ins.BroadCast(TeldeVio.Event.guidePanel_step3CanDrag);
            gameObject.SetActive(false);
            // The target must carry an Image. After a successful drop this gem stays inactive with
            // raycasts off.
            target.GetComponent<Image>().sprite = image.sprite;

        }
        else
        {
            rectTransform.anchoredPosition = pos;
            image.raycastTarget = true;
        }
    }
}
