// Stand-in for Unity's UnityEngine.ParticleSystem, its MainModule and ParticleSystemStopBehavior: play state, duration and loop, nothing emitted.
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
    /// A particle effect that draws nothing: it is playing from Play until Stop, or until main.duration
    /// (seconds of game time) is over when main.loop is off; it loops by default, as in Unity.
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

            public bool loop
            {
                get { return system.looping; }
                set { system.looping = value; }
            }
        }

        private float cycle = 5f;
        private bool looping = true;
        private bool playing;
        private float playedAt;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get { return playing && (looping || Time.time < playedAt + cycle); }
        }

        public void Play()
        {
            playing = true;
            playedAt = Time.time;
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
