/*
 * On Awake, the PostProcessingBehaviour required on this GameObject is given the profile held in
 * highQualityProfile.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

namespace TowerDefense.Cameras
{
    [RequireComponent(typeof(PostProcessingBehaviour))]
    public class PostProcessorConfigurationSelector : MonoBehaviour
    {
        public PostProcessingProfile highQualityProfile;
        public PostProcessingProfile lowQualityProfile;

        protected virtual void Awake()
        {
            GetComponent<PostProcessingBehaviour>().profile = highQualityProfile;
        }
    }
}
