// Stand-in for Unity's UnityEngine.CanvasGroup: alpha and interactability for a UI subtree, held as values.
namespace UnityEngine
{
    /// <summary>
    /// Holds the group's alpha and whether the Selectables under it take input (Button.OnPointerClick reads it).
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;
    }
}
