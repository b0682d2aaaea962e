/*
 * Drives a freeze skill: a charge bar whose image is scaled vertically by progress divided by
 * ChargeTime, and a release that hits every agent on one wave line. ReleaseFreeze damages and
 * slows normal agents and asks bubble-bomb agents to bubble through an event. It reports
 * multi-kills through the one-time-kill event that EndlessScoreManager handles. PlayFreezeEffect
 * takes a pooled particle object and plays it at the wave line's end position.
 */
using System.Collections.Generic;
using TowerDefense.Agents;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using TowerDefense.Level;
using TowerDefense.UI.HUD;
using Core.Health;
using DG.Tweening;

namespace TeldeVio
{
    public class FreezeBreath : MonoBehaviour
    {
        public float EffectTime { get; private set; } = 2;

        public int DamageCount { get; private set; } = 6;

        public float SkillTime { get; private set; } = 2.5f;

        public Image ProgressImg;

        public static float ChargeTime { get; private set; } = 10;

        private int currentProgress = 0;

        public int CurrentProgress { get; private set; }

        public int ReleaseCount { get; set; }

        public GameObject FreezeJet;

        /// <summary>
        /// A full charge, floor(ChargeTime) = 10, is shown as empty. Any running bar tween is
        /// completed and the value is set instantly.
        /// </summary>
        public void SetCtrlProgress(int progress)
        {
            if (progress == (int)Mathf.Floor(ChargeTime))
                progress = 0;
            ProgressImg.rectTransform.DOKill(true);
            SetProgress(progress, false);
        }

        /// <summary>
        /// Equal progress returns early without touching the bar. Otherwise a progress of 5 scales
        /// it to 0.5 over 0.3 s, or instantly when ani is false.
        /// </summary>
        public void SetProgress(int progress, bool ani = true)
        {
            if (CurrentProgress == progress) return;
            CurrentProgress = progress;

            ProgressImg.rectTransform.DOScaleY(progress / ChargeTime, ani ? 0.3f : 0);
        }

        /// <summary>
        /// Always applies, with no equality check: 7.8 scales the bar to 0.78 and stores 7 as
        /// CurrentProgress.
        /// </summary>
        public void SetProgress(float progress)
        {
            ProgressImg.rectTransform.DOScaleY(progress / ChargeTime, 0);
            CurrentProgress = (int)Mathf.Floor(progress);
        }

        public void ReleaseFreeze(int waveLineId, float damage, IAlignmentProvider alignmentProvider)
        {
            List<Agent> agents = AgentInsManager.Ins.GetWaveLineList()[waveLineId].listAgent;
            if (agents.Count == 0) return;

            // The loop runs on a copy, so it is unaffected if the wave line's own list changes
            // while agents take damage.
            var remainingAgents = new List<Agent>();
            for (int i = 0; i < agents.Count; i++)
            {
                remainingAgents.Add(agents[i]);
            }

            int killCount = 0;
            while (remainingAgents.Count > 0)
            {
                Agent agent = remainingAgents[0];
                remainingAgents.Remove(remainingAgents[0]);
                // Agents already dead are skipped, and only the two listed types react; any other
                // type is left alone.
                if (!agent.isDead)
                {
                    if (agent.AgentType == SpawnAgentType.NormalMoveNoBomb)
                    {
                        agent.addSpeedSlowRate(0.15f);
                        agent.PlayOnHitImmediately();
                        // The damage number is shown before TakeDamage runs, then isDead is read
                        // again to count a kill from this hit.
                        EndlessGameUI.Ins.generateBloodText(agent.position, damage, false, false, false);
                        agent.TakeDamage(damage, agent.position, alignmentProvider);

                        if (agent.isDead)
                            killCount++;
                    }
                    else if (agent.AgentType == SpawnAgentType.BubbleBomb)
                    {
                        EventCenter.Ins.BroadCast((int)EventEnum.AgentBubbling, (agent as BubbleBombAgent).Id);
                    }
                }


            }
            // A single kill is not reported. The score manager pays only from 5 kills upward, so 2
            // to 4 kills raise the event without a reward.
            if (killCount > 1)
            {
                EventCenter.Ins.BroadCast<int>((int)EventEnum.OneTimeKill, killCount);
            }

        }

        public void PlayFreezeEffect(int waveLineId)
        {
            // Nothing is spawned for an empty wave line.
            if (AgentInsManager.Ins.GetWaveLineList()[waveLineId].listAgent.Count == 0) return;
            GameObject item = Core.Utilities.Poolable.TryGetPoolable(FreezeJet);
            ParticleSystem ps = item.GetComponent<ParticleSystem>();
            // Accepts prefabs with the particle system either on the root or on its first child.
            if (ps == null)
            {
                ps = item.transform.GetChild(0).GetComponent<ParticleSystem>();
            }
            //修改世界坐標位置
           
            ps.transform.position = EndlessLevelManager.Ins.WaveManager.GetWaveEndPos(waveLineId);

            ps.Play();
        }
    }
}
