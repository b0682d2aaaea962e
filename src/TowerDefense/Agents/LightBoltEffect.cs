using UnityEngine;

namespace TowerDefense.Agents
{
    /// <summary>
    /// The lightning of a chain attack on one agent: a bolt from this agent to the one before it
    /// in the chain and a hit effect on it, for a while. While it lasts the agent is not chained
    /// again.
    /// </summary>
    public class LightBoltEffect : AgentEffect
    {
        private GameObject m_BoltFx;
        private GameObject m_HitFx;
        private float m_RemainTime;

        public void Initialize(float time, GameObject boltFx, GameObject hitFx, Agent from, Agent to)
        {
            LazyLoad();
            m_RemainTime = time;
            if (boltFx != null)
            {
                m_BoltFx = Instantiate(boltFx);
                m_BoltFx.transform.position = from.position;
                m_BoltFx.transform.LookAt(to.position);
            }
            if (hitFx != null)
            {
                m_HitFx = Instantiate(hitFx);
                m_HitFx.transform.SetParent(transform, false);
                m_HitFx.transform.localPosition = m_Agent.appliedEffectOffset;
                m_HitFx.transform.localScale *= m_Agent.appliedEffectScale;
            }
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
            if (m_BoltFx != null)
            {
                Destroy(m_BoltFx);
            }
            if (m_HitFx != null)
            {
                Destroy(m_HitFx);
            }
        }
    }
}
