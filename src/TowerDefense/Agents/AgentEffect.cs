/*
 * Base for components that work on the Agent on the same GameObject. LazyLoad fetches that Agent
 * once and caches it, from Awake or from an earlier caller.
 */
using UnityEngine;

namespace TowerDefense.Agents
{
    public abstract class AgentEffect : MonoBehaviour
    {
        protected Agent m_Agent;

        public virtual void Awake()
        {
            LazyLoad();
        }
        
        public virtual void LazyLoad()
        {
            if (m_Agent == null)
            {                
                m_Agent = GetComponent<Agent>();
            }
        }
    }
}
