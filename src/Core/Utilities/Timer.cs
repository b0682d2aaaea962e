using System;

namespace Core.Utilities
{
    /// <summary>
    /// Counts up to its time as it is ticked. Each tick at or past the time calls the callback and
    /// returns true, until Reset starts the count again; callers drop or reset a timer once it
    /// has fired.
    /// </summary>
    public class Timer
    {
        private static int s_NextID;

        protected readonly Action m_Callback;
        protected float m_Time;
        protected float m_CurrentTime;

        /// <summary>
        /// Unique among all timers made in this run.
        /// </summary>
        public int timerID { get; private set; }

        public Timer(float newTime, Action onElapsed = null)
        {
            m_Time = newTime;
            m_Callback = onElapsed;
            timerID = ++s_NextID;
        }

        /// <summary>
        /// Adds deltaTime; true (after the callback) once the time is reached.
        /// </summary>
        public virtual bool Tick(float deltaTime)
        {
            m_CurrentTime += deltaTime;
            if (m_CurrentTime >= m_Time)
            {
                if (m_Callback != null)
                {
                    m_Callback();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts counting from zero again.
        /// </summary>
        public void Reset()
        {
            m_CurrentTime = 0;
        }

        /// <summary>
        /// Changes the time to reach; the time counted so far is kept.
        /// </summary>
        public void SetTime(float newTime)
        {
            m_Time = newTime;
        }
    }
}
