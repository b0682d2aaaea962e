// Stand-in for Unity's UnityEngine.ParticleSystem, its MainModule and ParticleSystemStopBehavior: play state and duration, nothing emitted.
namespace UnityEngine
{
    /// <summary>
    /// How Stop ends the particles already emitted.
    /// </summary>
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear
    }

    /// <summary>
    /// A particle effect that draws nothing: it is playing from Play until Stop (a looping system, as
    /// Unity's default); main.duration is one cycle's length in seconds.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// A view of the system's main settings; writing through it changes the system.
        /// </summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.cycle; }
                set { system.cycle = value; }
            }
        }

        private float cycle = 5f;
        private bool playing;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            playing = false;
        }

        /// <summary>
        /// Fast-forwards the effect t seconds and leaves it paused.
        /// </summary>
        public void Simulate(float t)
        {
            playing = false;
        }

        /// <summary>
        /// Removes the emitted particles; there are none.
        /// </summary>
        public void Clear()
        {
        }
    }
}
