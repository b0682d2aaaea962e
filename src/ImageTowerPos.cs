/*
 * Drop slot for the sibling Image_Fire1: while its ImageFire1 is being dragged, pointer enter sets
 * this object as the drop target and pointer exit clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ImageTowerPos : MonoBehaviour,IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
    private ImageFire1 imageFire1;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (imageFire1.IsDraging)
        {
            imageFire1.SetTarget(this.gameObject);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (imageFire1.IsDraging)
        {
            imageFire1.SetTarget(null);
        }
    }


    private void Start()
    {
        imageFire1 = this.transform.parent.Find("Image_Fire1").GetComponent<ImageFire1>();
    }
}
