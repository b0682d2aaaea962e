/*
 * Drives the boss Animator through a small state enum, flashes a skill title image when a boss
 * skill is announced, and plays the death particles. Animation events call FireAnimationEvent,
 * which reports summon completion and death through EventCenter. ChangeState writes the enum value
 * into the Animator's State integer.
 */
using UnityEngine;
using Core.Utilities;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.AI;

namespace TeldeVio
{
    /// <summary>
    /// BOSS状态
    /// </summary>
    public enum EndlessBossActionState
    {
        /// <summary>
        /// These numbers are written as they are to the Animator's State integer, so renumbering
        /// changes the value it receives.
        /// </summary>
        Standing = 0,
        Summon = 1,
        Walk = 2,
        Death = 3
    }

    public class EndlessBossCtrl : Singleton<EndlessBossCtrl>
    {
        public EndlessBossActionState ActionState { get; set; }
        // BOSS动画
        public Animator BossAnimator;
        // BOSS技能顶部显示
        public Image Title;
        string titlePath = "UI/Endless/SkillTitle/";
        // 死亡特效
        public ParticleSystem deadPS;
        public ParticleSystem deadMoney;
        // Use this for initialization
        void Start()
        {
            // Setting TitleAlpha to 0 also hides the title, so it starts invisible.
            TitleAlpha = 0;
            // Registered in Start and removed in OnDestroy, so the title reacts for as long as
            // this object lives.
            EventCenter.Ins.Add<int>(EventDefine.ReleaseBossSkillView, Glint);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Ins.Remove<int>(EventDefine.ReleaseBossSkillView, Glint);
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Loads the sprite named after the skill type. The title then flashes three times, taking
        /// 0.3 s to reach full alpha and 0.15 s to fade, 1.35 s in all. Only after that is
        /// CompleteBossSkillTitleGlint broadcast.
        /// </summary>
        void Glint(int skillType)
        {
            Title.sprite = Resources.Load<Sprite>($"{titlePath}{skillType}");
            Sequence seq = DOTween.Sequence();
            // Alpha is zeroed on the color directly rather than through TitleAlpha, which would
            // hide the object at zero; the title is shown transparent and the first tween fades it
            // in.
            Color currentColor = Title.color;
            currentColor.a = 0;
            Title.color = currentColor;
            Title.gameObject.SetActive(true);
            seq.Append(DOTween.To(() => TitleAlpha, v => TitleAlpha = v, 1f, 0.3f));
            seq.Append(DOTween.To(() => TitleAlpha, v => TitleAlpha = v, 0f, 0.15f));
            seq.Append(DOTween.To(() => TitleAlpha, v => TitleAlpha = v, 1f, 0.3f));
            seq.Append(DOTween.To(() => TitleAlpha, v => TitleAlpha = v, 0f, 0.15f));
            seq.Append(DOTween.To(() => TitleAlpha, v => TitleAlpha = v, 1f, 0.3f));
            seq.Append(DOTween.To(() => TitleAlpha, v => TitleAlpha = v, 0f, 0.15f));
            seq.AppendCallback(() =>
            {
                EventCenter.Ins.BroadCast(EventDefine.CompleteBossSkillTitleGlint);
            });
        }

        /// <summary>
        /// Zero alpha also deactivates the title object and any other value activates it, so each
        /// fade-out ends hidden.
        /// </summary>
        float TitleAlpha
        {
            get
            {
                return Title.color.a;
            }
            set
            {
                Title.gameObject.SetActive(value != 0);
                Color currentColor = Title.color;
                currentColor.a = value;
                Title.color = currentColor;
            }
        }

        /// <summary>
        /// 动画帧回调
        /// </summary>
        /// <param name="frameName"></param>
        public void FireAnimationEvent(string frameName)
        {
            // summonEnd reports the summon finished and returns to Standing; death freezes the
            // Animator at speed 0 and reports the death. Other frame names are ignored.
            if(frameName == "summonEnd")
            {
                EventCenter.Ins.BroadCast(EventDefine.SummonComplete);
                ChangeState(EndlessBossActionState.Standing);
            }
            else if(frameName == "death")
            {
                BossAnimator.speed = 0;
                EventCenter.Ins.BroadCast(EventDefine.BossDeadComplete);
            }
        }

        /// <summary>
        /// 状态切换
        /// </summary>
        /// <param name="newState"></param>
        public void ChangeState(EndlessBossActionState newState)
        {
            ActionState = newState;
            if (newState == EndlessBossActionState.Standing || 
                newState == EndlessBossActionState.Summon)
            {
                // Standing and Summon restore speed 1, undoing the freeze set by the death event.
                BossAnimator.speed = 1;
            }
            else if (newState == EndlessBossActionState.Death)
            {
                deadPS.Play();
                deadMoney.Play();
            }
            // e.g. Walk sets State to 2.
            BossAnimator.SetInteger("State", (int)newState);
        }


    }
}
