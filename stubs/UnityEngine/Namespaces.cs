// Stand-in for the Unity engine: UnityEngine.Rendering and UnityEngine.Assertions exist so their using lines compile.
namespace UnityEngine.Rendering
{
    /// <summary>Whether a renderer casts shadows (nothing is drawn here).</summary>
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Assertions: a failed one logs an error.</summary>
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            if (!condition)
            {
                Debug.LogError("Assertion failed");
            }
        }
    }
}
