// Stand-in for the Unity engine: Renderer and MeshRenderer; they hold a material and an enabled flag, nothing is drawn.
namespace UnityEngine
{
    /// <summary>Draws nothing; holds its material (material and sharedMaterial are the same slot here) and enabled.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material material { get; set; }

        public Material sharedMaterial { get { return material; } set { material = value; } }

        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    /// <summary>A renderer for a mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }
}
