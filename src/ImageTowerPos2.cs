/*
 * Drop slot for the ImageWater found on the sibling named Image_Wood: while it is dragged, pointer
 * enter sets this object as the target and pointer exit clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ImageTowerPos2 : MonoBehaviour,IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
    private ImageWater imageWater;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (imageWater.IsDraging)
        {
            imageWater.SetTarget(this.gameObject);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (imageWater.IsDraging)
        {
            imageWater.SetTarget(null);
        }
    }


    private void Start()
    {
        imageWater = this.transform.parent.Find("Image_Wood").GetComponent<ImageWater>();
    }
}
