/*
 * Drives the boss skills of an endless level through a fixed release sequence. Each frame it
 * updates every skill, moves skills whose cooldown has finished from waitList to readyList, and
 * then advances a state machine. Wait picks a ready skill whose condition holds, FloatWord waits
 * for the title animation, PerformAction puts the boss into its summon state and waits for that
 * action to end, and ReleaseSkill fires the skill and returns it to waitList. One-shot event
 * handlers are added when a phase starts and removed by their own callbacks or by ClearEvent. Init
 * fills the lists, Reset and ClearSkillList pause, and Restart resumes.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utilities;
using TowerDefense.Level;
using TowerDefense.UI.HUD;

namespace TeldeVio
{
    public class EndlessBossSkillManager : Singleton<EndlessBossSkillManager>
    {
        private List<int> skillIdList;
        /// <summary>
        /// skillList owns every skill. waitList holds skills that are still cooling down. readyList
        /// holds skills that are ready to release. Each skill is in exactly one of the last two.
        /// </summary>
        private List<EndlessBossSkill> skillList;
        private List<EndlessBossSkill> readyList;
        private List<EndlessBossSkill> waitList;

        private EndlessBossSkillState skillState;
        private EndlessBossSkill currentSkill;

        /// <summary>
        /// Both flags start true, so ClearEvent removes nothing before any phase has begun. Each
        /// flag is set false while its handler is subscribed.
        /// </summary>
        private bool isFloatWordCompleted { get; set; } = true;
        private bool isSkillActionCompleted { get; set; } = true;

        /// <summary>
        /// While paused, Update does nothing. Reset and ClearSkillList set this flag, and Init and
        /// Restart clear it.
        /// </summary>
        private bool isPaused { get; set; } = false;

        private void Start()
        {
            skillList = new List<EndlessBossSkill>();
            readyList = new List<EndlessBossSkill>();
            waitList = new List<EndlessBossSkill>();
        }

        private void Update()
        {
            if (isPaused || EndlessGameUI.instance.state == EndlessGameUI.State.GameOver)
            {
                return;
            }

            // Skills update first, so a cooldown that finishes this frame moves its skill to
            // readyList in the same frame.
            for (int i = 0; i < skillList.Count; i++)
            {
                skillList[i].Update(Time.deltaTime);
            }
        
            for (int i = 0; i < waitList.Count; i++)
            {
                if (waitList[i].IsCDCompleted)
                {
                    MoveToReadyList(waitList[i]);
                }
            }

            switch (skillState)
            {
                case EndlessBossSkillState.Wait:
                    HandleWait(Time.deltaTime);
                    break;
                case EndlessBossSkillState.FloatWord:
                    if (isFloatWordCompleted)
                    {
                        // The handler removes itself when the boss action ends and sets
                        // isSkillActionCompleted, which lets PerformAction move on.
                        EventCenter.Ins.Add(EventType.EndlessCompleteCollectHomebaseMonsterList, OnEndlessBossActionEnd);
                        EndlessBossCtrl.instance.ChangeState(EndlessBossActionState.Summon);
                        isSkillActionCompleted = false;
                        ChangeState(EndlessBossSkillState.PerformAction);
                    }
                    break;
                case EndlessBossSkillState.PerformAction:
                    if (isSkillActionCompleted)
                    {
                        ChangeState(EndlessBossSkillState.ReleaseSkill);
                    }
                    break;
                case EndlessBossSkillState.ReleaseSkill:
                    // 执行技能逻辑
                    if (currentSkill != null)
                    {
                        // ReleaseSkill clears IsCDCompleted and restarts the cooldown, so the
                        // skill stays in waitList until its next cooldown runs out.
                        MoveToWaitList(currentSkill);
                        currentSkill.ReleaseSkill();
                        currentSkill = null;
                    }
                    ChangeState(EndlessBossSkillState.Wait);
                    break;
            }
        }

        //召唤结束
        private void OnEndlessBossActionEnd()
        {
            EventCenter.Ins.Remove(EventType.EndlessCompleteCollectHomebaseMonsterList, OnEndlessBossActionEnd);
            isSkillActionCompleted = true;
        }

        /// <summary>
        /// Only the first ready skill whose condition holds is started. Others stay in readyList for a
        /// later Wait.
        /// </summary>
        private void HandleWait(float deltaTime)
        {
            // 遍历可施放的技能列表，待悬浮字播放完成后，施放技能
            for (int i = 0; i < readyList.Count; i++)
            {
                if (readyList[i].IsConditionOK)
                {
                    currentSkill = readyList[i];
                    // The handler is subscribed before the broadcast, so a completion raised
                    // during the broadcast still reaches OnGlintTitleCompleted, which then removes
                    // itself.
                    EventCenter.Ins.Add(EventType.EndlessGlintTitelCompleted, OnGlintTitleCompleted);
                    EventCenter.Ins.BroadCast<int>(EventType.EndlessFloatWord, (int)readyList[i].SkillType);
                    isFloatWordCompleted = false;
                    ChangeState(EndlessBossSkillState.FloatWord);
                    break;
                }
            }
        }

        private void OnGlintTitleCompleted()
        {
            EventCenter.Ins.Remove(EventType.EndlessGlintTitelCompleted, OnGlintTitleCompleted);
            isFloatWordCompleted = true;
        }


        private void ChangeState(EndlessBossSkillState newState)
        {
            if (newState == skillState)
            {
                return;
            }
            skillState = newState;
        }

#region Public Methods

        /// <summary>
        /// Expects Start to have created the lists. An unknown id or an unsupported skill type
        /// gives null and is skipped. Each kept skill is initialized and starts in waitList, so it
        /// becomes ready only after its first cooldown completes.
        /// </summary>
        public void Init(List<int> idList)
        {
            Debug.Log("--------------------- 初始化boss技能列表 ---------------------");

            skillIdList = idList;

            for (int i = 0; i < idList.Count; i ++)
            {
                EndlessBossSkill skill = GetSkillInstanceById(idList[i]);
                if (skill != null)
                {
                    skillList.Add(skill);
                    skill.Init();
                    waitList.Add(skill);
                }
            }

            isPaused = false;
            ChangeState(EndlessBossSkillState.Wait);
        }


        /// <summary>
        /// Unlike Reset, this also removes each skill's events and drops all skills, so Init must
        /// run again before the manager is used.
        /// </summary>
        public void ClearSkillList()
        {
            Debug.Log("--------------------- 关卡结束，清空技能列表 ---------------------");
            for (int i = 0; i < skillList.Count; i ++)
            {
                skillList[i].Clear();
            }

            skillList.Clear();
            readyList.Clear();
            waitList.Clear();
            isPaused = true;
            ChangeState(EndlessBossSkillState.Init);

            ClearEvent();
        }

        /// <summary>
        /// Does nothing when already paused. Otherwise every skill is reset and put back in
        /// waitList, the state returns to Init and any pending handlers are removed; Restart
        /// resumes.
        /// </summary>
        public void Reset()
        {
            if (isPaused)
            {
                return;
            }
            readyList.Clear();
            waitList.Clear();

            for (int i = 0; i < skillList.Count; i ++)
            {
                skillList[i].Reset();
                waitList.Add(skillList[i]);
            }
            isPaused = true;
            ChangeState(EndlessBossSkillState.Init);

            ClearEvent();
        }

        private void ClearEvent()
        {
            // Each flag is false only while its one-shot handler is subscribed, so only pending
            // subscriptions are removed.
            if (!isFloatWordCompleted)
            {
                EventCenter.Ins.Remove(EventType.EndlessGlintTitelCompleted, OnGlintTitleCompleted);
            }

            if (!isSkillActionCompleted)
            {
                EventCenter.Ins.Remove(EventType.EndlessCompleteCollectHomebaseMonsterList, OnEndlessBossActionEnd);
                // 重置Boss状态
                EndlessBossCtrl.instance.ChangeState(EndlessBossActionState.Standing);
            }
        }

        public void Restart()
        {
            isPaused = false;
            ChangeState(EndlessBossSkillState.Wait);
        }

        #endregion Public Methods

        #region Private Methods

        private EndlessBossSkill GetSkillInstanceById(int skillId)
        {
            boss_skill skillData = EndlessBossSkillData.GetDataById(skillId);

            if (skillData == null)
            {
                Debug.LogError($"--------------------- skillId: {skillId}，没有对应的技能数据 ---------------------");
                return null;
            }
            // Only these three skill types have classes; any other skill_class gives null, and
            // Init skips it.
            switch ((EndlessBossSkillType)skillData.skill_class)
            {
                case EndlessBossSkillType.ShieldWall:
                    return new BossSkillShieldWall(skillData);
                case EndlessBossSkillType.BubbleBomb:
                    return new BossSkillBubbleBomb(skillData);
                case EndlessBossSkillType.WoodPile:
                    return new BossSkillWoodPile(skillData);
                default:
                    return null;
            }
        }

        private void MoveToReadyList(EndlessBossSkill skill)
        {
            waitList.Remove(skill);
            readyList.Add(skill);
        }

        private void MoveToWaitList(EndlessBossSkill skill)
        {
            readyList.Remove(skill);
            waitList.Add(skill);
        }

        #endregion Private Methods
    }
}
