/*
 * Provides a base for intro sequences that raise introCompleted when they finish, a serializable
 * spawn instruction holding an agent's delay, HP, speed and gold, and a timed intro that completes
 * after a set number of seconds.
 */
using System;
using UnityEngine;
using Core.Utilities;
using TowerDefense.Agents.Data;

namespace TowerDefense.Level
{
    public abstract class LevelIntro : MonoBehaviour
    {
        public event Action introCompleted;

        protected void SafelyCallIntroCompleted()
        {
            if (introCompleted != null) introCompleted.Invoke();
        }

    }

    [Serializable]
    public class SpawnInstruction
    {
        public AgentConfiguration agentConfiguration;

        [Tooltip("The delay from the previous spawn until when this agent is spawned")]
        public float delayToSpawn;

        public float hp;
        public float speed;
		public float gold;
    }

    /// <summary>
    /// Timed 
    /// </summary>
    public class TimedLevelIntro : LevelIntro
    {
        public float time = 5f;
        
        protected Core.Utilities.Timer m_Timer;

        protected void Awake()
        {
            // The timer takes time when Awake runs, so later changes to time have no effect.
            m_Timer = new Core.Utilities.Timer(time, SafelyCallIntroCompleted);
        }

        protected void Update()
        {
            // The timer is cleared once it fires, so introCompleted is raised only once.
            if (m_Timer != null && m_Timer.Tick(Time.deltaTime))
                m_Timer = null;
        }

    }


}
