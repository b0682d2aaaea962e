using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// Plays the game's sounds. Sound is a device this program has not, so it logs each sound it
    /// would play.
    /// </summary>
    public class AudioSourceManager : MonoBehaviour
    {
        /// <summary>
        /// The last one to wake; null before any.
        /// </summary>
        public static AudioSourceManager Ins { get; private set; }

        private void Awake()
        {
            Ins = this;
        }

        public void Play(AudioEnum audio)
        {
            Debug.Log("[Audio] play " + audio);
        }
    }
}
