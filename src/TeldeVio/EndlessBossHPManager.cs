/*
 * Shows the boss's health as stacked layers of coloured bar, using two Images that cycle through
 * seven colour sprites. HPImage2 is the layer that drains. When a layer is used up, SwitchHP swaps
 * the two images' draw order and references, refills both and assigns the next colours. InitHP
 * sets the total, SetCurrentHP updates the text and the drain, and Init restarts the colour cycle
 * at sprite 0.
 */
using Core.Utilities;
using DG.Tweening;
using TeldeVio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    /// <summary>
    /// 血条生命值管理组件
    /// </summary>
    public class EndlessBossHPManager : Singleton<EndlessBossHPManager>
    {
        // HP色条
        public Image HPImage1, HPImage2;
        string path = "UI/Endless/Blood/";
        public Image BossImage;
        // 背景图
        public Sprite BaseBlood;
        /// <summary>
        /// Number of colour sprites, loaded as path plus 0 to 6.
        /// </summary>
        int colorCount = 7;

        float target;

        /// <summary>
        /// 血条结束放置的图片索引
        /// </summary>
        int index;

        /// <summary>
        /// 剩余波数
        /// </summary>
        public TextMeshProUGUI WaveNumText;
        /// <summary>
        /// boss介绍
        /// </summary>
        public Text BossInfo;

        float TotalHP { get; set; }
        public float CurrentHP {
            get
            {
                return hp;
            }
            private set
            {
                hp = value;
                // Values below 1e-5, negatives included, are stored as 0, e.g. -3 becomes 0.
                if(hp < 1e-5f)
                {
                    hp = 0;
                }
            }
        }

        Sequence progressSequence;
        /// <summary>
        /// hp显示
        /// </summary>
        public Text HPInfoText;

        float totalHP;
        float hp;
        // Use this for initialization
        void Start()
        {
            Init();
        }

        public void ShowHP()
        {
            gameObject.SetActive(true);
        }

        public void HideHP()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 设置当前值
        /// </summary>
        /// <param name="hp"></param>
        public void SetCurrentHP(float hp)
        {
            // The target fill is the fraction of total health left, e.g. 750 of 1000 gives 0.75,
            // so InitHP must have set TotalHP first.
            CurrentHP = hp;
            // 动画到0
            target = CurrentHP / TotalHP;
            // Shows floored values, e.g. 749.6 of 1000 reads 749/1000.
            HPInfoText.text = $"HP：{Mathf.Floor(CurrentHP)}/{Mathf.Floor(TotalHP)}";

            // Only the front image drains, over 0.2 s; the back image keeps showing the next
            // layer. SwitchHP kills the drain, so it never runs on the swapped-in image.
            progressSequence = DOTween.Sequence().Append(DOTween.To(() => HPImage2.fillAmount, v => HPImage2.fillAmount = v, target, 0.2f));
        }

        /// <summary>
        /// 重置进度
        /// </summary>
        private void ResetProgress()
        {
            target = 1;
            HPImage1.fillAmount = 1;
            HPImage2.fillAmount = 1;
            // Keeps index within 0 to 6.
            index = index % colorCount;
        }

        /// <summary>
        /// 切换血条
        /// </summary>
        public void SwitchHP(bool end = false)
        {
            // The steps run in order: the front image is emptied, the colour index advances (6
            // wraps to 0), the images swap, both refill, and the new colours are set.
            progressSequence?.Kill();
            // 重置生命值
            HPImage2.fillAmount = 0;
            // 下一张背景图
            index = ++index % colorCount;
            // 层级反转
            ChangeHPImageIndex();
            // 重置进度
            ResetProgress();
            // 设置色条
            SetHPColor(end);
        }

        /// <summary>
        /// 血条核心部分初始化
        /// </summary>
        public void Init()
        {
            // Restarts the colour cycle at sprite 0 with both bars full.
            index = 0;
            ResetProgress();
            SetHPColor();
        }

        /// <summary>
        /// 使用生命值信息初始化
        /// </summary>
        public void InitHP(float totalHP)
        {
            // Resets both current and total health; the bar fill is not touched here.
            CurrentHP = TotalHP = totalHP;
            HPInfoText.text = $"HP：{Mathf.Floor(CurrentHP)}/{Mathf.Floor(TotalHP)}";
        }

        public void UpdateWave(int wave)
        {
            WaveNumText.text = $"x{wave}";
            // A wave count of 0 also plays the boss death sound.
            if(wave == 0)
            {
                AudioSourceManager.Ins.Play(AudioEnum.BossDie);
            }
        }

        public void SetBossInfo(string info)
        {
            BossInfo.text = info;
        }

        /// <summary>
        /// 咬合板层反转
        /// </summary>
        void ChangeHPImageIndex()
        {
            // Swaps the two images' sibling positions, which swaps their draw order, then swaps
            // the fields so HPImage2 names the other image.
            var i1 = HPImage1.transform.GetSiblingIndex();
            var i2 = HPImage2.transform.GetSiblingIndex();
            HPImage1.transform.SetSiblingIndex(i2);
            HPImage2.transform.SetSiblingIndex(i1);
            // 交换
            var tmp = HPImage1;
            HPImage1 = HPImage2;
            HPImage2 = tmp;
        }

        void SetHPColor(bool end = false)
        {
            if (end)
            {
                HPImage2.sprite = GetSprite(index);
                // On the last layer the back image shows the sprite named di instead of a colour.
                HPImage1.sprite = Resources.Load(path + "di", typeof(Sprite)) as Sprite;
            }
            else
            {
                // The front image gets colour index and the back gets the next one, wrapping, e.g.
                // index 6 gives 6 in front and 0 behind.
                HPImage2.sprite = GetSprite(index);
                HPImage1.sprite = GetSprite((index + 1) % colorCount);
            }
        }

        Sprite GetSprite(int index)
        {
            // Returns null when no sprite exists at that path, through the as cast.
            return Resources.Load(path + index, typeof(Sprite)) as Sprite;
        }
    }
}
