// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: a sound player that plays nothing.
namespace UnityEngine
{
    /// <summary>
    /// A sound asset, named only (Resources makes a placeholder for a missing one).
    /// </summary>
    public sealed class AudioClip : Object
    {
    }

    /// <summary>
    /// Plays its clip; there is no sound.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public void Play()
        {
        }
    }
}
