// Stand-in for the post-processing package's UnityEngine.PostProcessing.PostProcessingBehaviour and PostProcessingProfile: the camera's effect settings, applied to nothing.
namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// A set of screen effects, named only.
    /// </summary>
    public sealed class PostProcessingProfile : ScriptableObject
    {
    }

    /// <summary>
    /// Holds the camera's current profile.
    /// </summary>
    public sealed class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
