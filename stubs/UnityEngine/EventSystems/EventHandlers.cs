// Stand-in for Unity's UnityEngine.EventSystems handler interfaces (pointer enter/exit/click, drag).
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The base of every event handler interface.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>
    /// Told when the pointer enters the object.
    /// </summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>
    /// Told when the pointer leaves the object.
    /// </summary>
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>
    /// Told when the object is clicked (pressed and released on it).
    /// </summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>
    /// Told when a drag starts on the object.
    /// </summary>
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Told each time the pointer moves during a drag that started on the object.
    /// </summary>
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Told when a drag that started on the object ends.
    /// </summary>
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
