// Stand-in for Unity's UnityEngine.UI.Selectable: the base of UI controls that can be switched off.
namespace UnityEngine.UI
{
    /// <summary>
    /// A UI control that takes input while interactable.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
