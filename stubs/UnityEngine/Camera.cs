// Stand-in for the Unity engine: Camera, a top-down orthographic view used to map the pointer to the world.
namespace UnityEngine
{
    /// <summary>
    /// A camera looking straight down (-Y) whatever its rotation. The screen centre sees the camera's x/z; one screen
    /// pixel is 2 × orthographicSize / Screen.height world units; screen x grows with world x, screen y with world z.
    /// ScreenPointToRay and WorldToScreenPoint are each other's inverse; a screen point's z is the depth below the camera.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 c = transform.position;
            float k = UnitsPerPixel;
            return new Ray(new Vector3(c.x + (pos.x - Screen.width / 2f) * k, c.y, c.z + (pos.y - Screen.height / 2f) * k), Vector3.down);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(Screen.width / 2f + (position.x - c.x) / k, Screen.height / 2f + (position.z - c.z) / k, c.y - position.y);
        }
    }
}
