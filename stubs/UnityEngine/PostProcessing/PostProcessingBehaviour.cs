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
    /// Holds the camera's current profile; setting it is logged, as nothing is drawn.
    /// </summary>
    public sealed class PostProcessingBehaviour : MonoBehaviour
    {
        private PostProcessingProfile m_Profile;

        public PostProcessingProfile profile
        {
            get { return m_Profile; }
            set
            {
                m_Profile = value;
                Debug.Log("PostProcessing " + gameObject.name + ": profile " + (value != null ? value.name : "none"));
            }
        }
    }
}
