using System;

namespace Core.Utilities
{
    /// <summary>
    /// A Timer that starts counting again each time it fires, so its callback runs once every
    /// interval.
    /// </summary>
    public class RepeatingTimer : Timer
    {
        public RepeatingTimer(float time, Action onElapsed = null)
            : base(time, onElapsed)
        {
        }

        public override bool Tick(float deltaTime)
        {
            if (base.Tick(deltaTime))
            {
                Reset();
                return true;
            }
            return false;
        }
    }
}
