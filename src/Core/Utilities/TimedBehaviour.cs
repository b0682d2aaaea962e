using System.Collections.Generic;
using UnityEngine;

namespace Core.Utilities
{
    /// <summary>
    /// A component that ticks its started timers every frame with the scaled frame time.
    /// </summary>
    public class TimedBehaviour : MonoBehaviour
    {
        private readonly List<Timer> m_ActiveTimers = new List<Timer>();

        /// <summary>
        /// Ticks the timer from the next frame on; a started timer is not added twice.
        /// </summary>
        protected void StartTimer(Timer newTimer)
        {
            if (!m_ActiveTimers.Contains(newTimer))
            {
                m_ActiveTimers.Add(newTimer);
            }
        }

        /// <summary>
        /// Stops ticking the timer and keeps the time it has counted.
        /// </summary>
        protected void PauseTimer(Timer timer)
        {
            m_ActiveTimers.Remove(timer);
        }

        /// <summary>
        /// Stops ticking the timer and sets its count back to zero.
        /// </summary>
        protected void StopTimer(Timer timer)
        {
            PauseTimer(timer);
            if (timer != null)
            {
                timer.Reset();
            }
        }

        protected virtual void Update()
        {
            // A callback may start, pause or stop timers, so the frame ticks a copy of the list and
            // skips any timer stopped earlier in the same frame.
            Timer[] timers = m_ActiveTimers.ToArray();
            for (int i = 0; i < timers.Length; i++)
            {
                if (m_ActiveTimers.Contains(timers[i]))
                {
                    timers[i].Tick(Time.deltaTime);
                }
            }
        }
    }
}
