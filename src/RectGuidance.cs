using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's dark mask with a rectangular hole over the control to touch. It holds the
/// hole: its target, its centre in the mask's own space and its width and height.
/// </summary>
public class RectGuidance : MonoBehaviour
{
    public Image target;
    public Vector2 center;
    public float width;
    public float height;

    /// <summary>
    /// A hole of holeWidth by holeHeight centred on pos, a point given in the mask's space.
    /// </summary>
    public void InitForCamera(Image target, Vector2 pos, float holeWidth, float holeHeight)
    {
        this.target = target;
        center = pos;
        width = holeWidth;
        height = holeHeight;
    }

    /// <summary>
    /// A hole of holeWidth by holeHeight over the target, moved by offset.
    /// </summary>
    public void InitForCamera(Image target, float holeWidth, float holeHeight, Vector2 offset)
    {
        Vector3 local = transform.InverseTransformPoint(target.transform.position);
        InitForCamera(target, new Vector2(local.x, local.y) + offset, holeWidth, holeHeight);
    }
}
