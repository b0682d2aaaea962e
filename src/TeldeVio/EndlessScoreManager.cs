/*
 * Keeps the endless-mode score and a hit-combo counter, and shows both on the HUD. Points from
 * agent deaths, multi-kill events and combo milestones all go through AddScore. AddScore updates
 * EndlessScoreData.CurrentScore at once and rolls the number on screen toward it with a tween.
 * Each hit restarts a 0.8-second window that Update counts down; when the window runs out, the
 * combo resets and its popup fades. Start calls Init, then registers three EventCenter handlers,
 * and OnDestroy removes them with the same keys.
 */
using System.Linq;
using TMPro;
using TowerDefense.UI.HUD;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using DG.Tweening;

namespace TeldeVio
{
    public class EndlessScoreManager :Singleton<EndlessScoreManager>
    {
        public TextMeshProUGUI ScoreText;
        private int score;
        public float RollTime { get; set; } = 0.4f;
        /// <summary>
        /// The displayed value, which can lag the stored total while a roll tween runs. Its setter
        /// pads to seven digits, so 1234 shows as "0001234", and longer numbers are not cut.
        /// </summary>
        private int CurrentScore
        {
            get { return score; }
            set
            {
                score = value;
                ScoreText.text = score.ToString().PadLeft(7, '0');
            }
        }
        public GameObject DoubleHit;
        public Text DoubleHitText;
        public Image OneTimeKillObj;
        public Text OneTimeKillText;

        public int DoubleHitCount { get; private set; }
        /// <summary>
        /// Seconds allowed between hits before the combo ends; OnHit resets remainTime to this
        /// value on every hit.
        /// </summary>
        private float doubleHitCD = 0.8f;
        private float remainTime;
        private bool openDoubleHit;
        private CanvasGroup canvasGroup;


        void Start()
        {
            Init();

            EventCenter.Ins.Add<int>(EventType.AGENT_DIE, AgentDead);
            EventCenter.Ins.Add(39, OnHit);
            EventCenter.Ins.Add<int>((int)EventEnum.OneTimeKill, OnOneTimeKill);
            canvasGroup =  DoubleHit.GetComponent<CanvasGroup>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Ins.Remove<int>(EventType.AGENT_DIE, AgentDead);
            EventCenter.Ins.Remove(39, OnHit);
            EventCenter.Ins.Remove<int>((int)EventEnum.OneTimeKill, OnOneTimeKill);
        }


        /// <summary>
        /// Awards only the highest tier reached: 10 or more kills give 500, 8–9 give 200 and 5–7
        /// give 100. Fewer than 5 give nothing, so a count of 9 adds 200 and shows the tier-8
        /// badge.
        /// </summary>
        private void OnOneTimeKill(int count)
        {
            Debug.Log($"--------------------- 一次性击杀个数：{count} ---------------------");
            if (count >= 10)
            {
                AddScore(500);
                ShowOneTimeKill(10, 500);
            }
            else if (count >= 8)
            {
                AddScore(200);
                ShowOneTimeKill(8, 200);
            }
            else if (count >= 5)
            {
                AddScore(100);
                ShowOneTimeKill(5, 100);
            }
        }

        private void AgentDead(int point)
        {
            // Points from deaths after game over are dropped, so the final score stays fixed.
            if(EndlessGameUI.Ins.state == EndlessGameUI.State.GameOver)
            {
                return;
            }
            AddScore(point);
        }

        void Update()
        {
            if (openDoubleHit)
            {
                // The check comes before the decrement, so the reset happens on the first frame
                // after the timer has reached zero or below.
                if (remainTime <= 0)
                {
                    openDoubleHit = false;
                    DoubleHitCount = 0;
                    HideDoubleHit();
                    return;
                }
                remainTime -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Rewards test for equality, so within one unbroken combo each of the 50, 100 and 200
        /// milestones pays once. The count keeps rising past 200 with no further reward.
        /// </summary>
        private void OnHit()
        {
            DoubleHitCount++;
            openDoubleHit = true;
            DoubleHitText.text = $"{DoubleHitCount}";
            // The popup only appears from the tenth hit, but the counter text is updated on every
            // hit.
            if (DoubleHitCount >= 10)
            {
                ShowDoubleHit();
            }
            remainTime = doubleHitCD;
            if (DoubleHitCount == 50)
            {
                AddScore(200);
                FloatDoubleHitReward(200);
            }
            else if (DoubleHitCount == 100)
            {
                AddScore(500);
                FloatDoubleHitReward(500);
            }
            else if (DoubleHitCount == 200)
            {
                AddScore(1500);
                FloatDoubleHitReward(1500);
            }
        }

        void ShowDoubleHit()
        {
            // Alpha is restored here because HideDoubleHit only fades the group out and leaves the
            // object active, so later combos take the pulse branch below.
            canvasGroup.alpha = 1;
            if (!DoubleHit.activeInHierarchy)
            {
                DoubleHit.SetActive(true);
                DoubleHit.transform.localScale = Vector3.zero;
                // The first show pops from zero to full scale over 0.15 s with an overshoot ease.
                DOTween.To(() => { return DoubleHit.transform.localScale; }, (v) => { DoubleHit.transform.localScale = v; }, Vector3.one, 0.15f).SetEase(Ease.OutBack);
            }
            else
            {
                // When the popup is already visible, each hit pulses it to 1.2 over 0.08 s and
                // back to 1 over 0.05 s.
                Sequence sq = DOTween.Sequence();
                sq.Append(DOTween.To(() => { return DoubleHit.transform.localScale; }, (v) => { DoubleHit.transform.localScale = v; }, new Vector3(1.2f, 1.2f, 1.2f), 0.08f));
                sq.Append(DOTween.To(() => { return DoubleHit.transform.localScale; }, (v) => { DoubleHit.transform.localScale = v; }, Vector3.one, 0.05f));
            }
        }

        void HideDoubleHit()
        {
            if (!DoubleHit.activeInHierarchy) return;
            DOTween.To(() => { return canvasGroup.alpha; }, (v) => { canvasGroup.alpha = v; }, 0, 0.3f);
        }

        void ShowOneTimeKill(int count,int score)
        {
            var badge = GameObject.Instantiate(OneTimeKillObj);
            // The badge is parented to the object found by the name "Panel" and picks its sprite
            // by tier, for example "UI/DoubleHit/hit_8". It is destroyed after 2.05 s.
            badge.transform.SetParent(GameObject.Find("Panel").transform, false);
            badge.sprite = Resources.Load<Sprite>($"UI/DoubleHit/hit_{count}");
            GameObject.Destroy(badge.gameObject, 2.05f);
        }

        void FloatDoubleHitReward(int score)
        {

        }

        public void ShowScore()
        {
            gameObject.SetActive(true);
        }
        public void HideScore()
        {
            gameObject.SetActive(false);
        }

        public void Init()
        {
            // Resets the stored total and the backing field directly, so no roll tween runs and
            // the setter's padding is bypassed; the text comes from EndlessScoreData.FormatScore
            // instead.
            EndlessScoreData.CurrentScore = 0;
            score = 0;
            ScoreText.text = EndlessScoreData.FormatScore;
            HideDoubleHit();
        }
        public void AddScore(int score)
        {
            // The stored total changes immediately; only the display animates. A second call
            // during a roll starts another tween from whatever value is shown at that moment
            // toward the new total.
            EndlessScoreData.CurrentScore += score;
            DOTween.To(() => { return CurrentScore; }, (v) => { CurrentScore = v; }, EndlessScoreData.CurrentScore, RollTime).SetEase(Ease.Linear);
        }


    }
}
