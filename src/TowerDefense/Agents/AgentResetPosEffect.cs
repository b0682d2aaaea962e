using UnityEngine;

namespace TowerDefense.Agents
{
    /// <summary>
    /// Puts an agent that strayed from its lane back at its lane's start, with an effect on it
    /// for a while. Only one at a time: the component stays until the effect ends.
    /// </summary>
    public class AgentResetPosEffect : AgentEffect
    {
        private GameObject m_Fx;
        private float m_RemainTime;

        public void Initialize(float time, GameObject fx)
        {
            LazyLoad();
            m_RemainTime = time;
            if (fx != null)
            {
                m_Fx = Instantiate(fx);
                m_Fx.transform.SetParent(transform, false);
                m_Fx.transform.localPosition = m_Agent.appliedEffectOffset;
                m_Fx.transform.localScale *= m_Agent.appliedEffectScale;
            }
            m_Agent.ResetAgentToInitialPos();
        }

        private void Update()
        {
            m_RemainTime -= Time.deltaTime;
            if (m_RemainTime <= 0)
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// An agent going back to the pool ends the effect too.
        /// </summary>
        private void OnDisable()
        {
            Destroy(this);
        }

        private void OnDestroy()
        {
            if (m_Fx != null)
            {
                Destroy(m_Fx);
            }
        }
    }
}
