// Stand-in for the Unity engine: Renderer and MeshRenderer; they hold a material and an enabled flag, nothing is drawn.
namespace UnityEngine
{
    /// <summary>Draws nothing; holds its material and enabled. Reading material gives this renderer its own copy, as in Unity.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        private Material m_Material;

        public Material material
        {
            get
            {
                if (m_Material != null && m_Material.owner != this)
                {
                    m_Material = new Material(m_Material) { owner = this };
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    /// <summary>A renderer for a mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }
}
