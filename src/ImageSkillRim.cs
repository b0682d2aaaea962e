/*
 * Drop zone for the sibling Image_Skill: while that icon is being dragged, pointer enter registers
 * this object as its target and pointer exit clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ImageSkillRim : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
    private ImageSkill imageSkill;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (imageSkill.IsDraging)
        {
            imageSkill.SetTarget(this.gameObject);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (imageSkill.IsDraging)
        {
            imageSkill.SetTarget(null);
        }
    }


    private void Start()
    {
        imageSkill = this.transform.parent.Find("Image_Skill").GetComponent<ImageSkill>();
    }
}
