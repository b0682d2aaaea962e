/*
 * Draggable skill icon that follows the pointer. If it is released while SetTarget holds a rim
 * object, it broadcasts SkillRelease and hides itself; otherwise it returns to its starting
 * anchored position. ImageSkillRim supplies the target through its pointer enter and exit
 * handlers. GuideCtrl hears BeginDrag11_1 when a drag starts and EndDrag11_1 only after a missed
 * drop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TeldeVio;
using UnityEngine.UI;

public class ImageSkill : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
{
    private bool isDraging;

    private Vector3 dragPos;

    private GameObject skillRim;
    private Image image;
    private Vector2 pos;

    private RectTransform rectTransform;

    public bool IsDraging => isDraging;

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDraging = true;
        // Without this the icon would sit under the pointer and block the rim's enter and exit
        // events.
        image.raycastTarget = false;

        GuideCtrl.Ins.BeginDrag11_1();
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.enterEventCamera, out dragPos);
        this.transform.position = dragPos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDraging = false;
        if (skillRim != null)
        {
            Debug.Log("释放技能");
            EventCenter.Ins.BroadCast(EventType.SkillRelease);
            this.gameObject.SetActive(false);
            return;
        }
        else
        {
            rectTransform.anchoredPosition = pos;
            image.raycastTarget = true;
        }

        GuideCtrl.Ins.EndDrag11_1();
    }

    public Vector2 GetStartP => pos;

    private void Awake()
    {
        image = GetComponent<Image>();

        rectTransform = GetComponent<RectTransform>();
        pos = rectTransform.anchoredPosition;
    }

    public void SetTarget(GameObject target)
    {
        skillRim = target;
    }
}
