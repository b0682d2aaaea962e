/*
 * Toggles a panel that totals the rewards collected so far from EndlessDropManager, split into
 * three box tiers and a currency count. The counts are rebuilt from the full drop list each time
 * the panel opens, and again on every new drop while it is visible.
 */
using UnityEngine;
using Core.Utilities;
using DG.Tweening;
using UnityEngine.UI;
using Protobuf;
using TowerDefense.Level;

namespace TeldeVio
{
    public class EndlessViewObtainedProps : Singleton<EndlessViewObtainedProps>
    {
        public GameObject RewardInfoUI;
        // 初级宝箱
        public Text PrimaryTreasure;
        // 中级宝箱
        public Text MiddleTreasure;
        // 高级宝箱
        public Text AdvancedTreasure;
        // 钻石
        public Text Gold;

        bool isShow = false;

        /// <summary>
        /// Slots 0 to 2 hold box counts by reward id, and slot 3 holds the Gold currency total.
        /// </summary>
        int[] countArr = new int[4];

        // Use this for initialization
        void Start()
        {
            Singleton<EndlessDropManager>.instance.ObtainDropEvent += OnObtainDrop;
        }

        private void OnEnable()
        {
            // The panel starts hidden every time this object is enabled.
            RewardInfoUI.SetActive(false);
            isShow = false;
        }

        public void OnClick()
        {
            AudioSourceManager.Ins.Play(AudioEnum.UI);
            isShow = !isShow;
            if (isShow)
            {
                // Counts are rebuilt only on opening; closing just hides the panel.
                Refresh();
            }
            RewardInfoUI.SetActive(isShow);
        }

        void Refresh()
        {
            CalculateCount();
            PrimaryTreasure.text = string.Format("初级宝箱×{0}", countArr[0]);
            MiddleTreasure.text = string.Format("中级宝箱×{0}", countArr[1]);
            AdvancedTreasure.text = string.Format("高级宝箱×{0}", countArr[2]);
            Gold.text = string.Format("钻石×{0}", countArr[3]);
        }

        void CalculateCount()
        {
            // Totals are built in a fresh array and swapped in at the end; drops of any other
            // currency type are skipped.
            int[] counts = new int[4];
            var dropList = Singleton<EndlessDropManager>.instance.GetAllObtainedDrop();
            for (int i = 0; i < dropList.Count; i++)
            {
                switch (dropList[i].Reward.type)
                {
                    // 金币
                    case CURRENCY.Gold:
                        counts[3] += dropList[i].Reward.count;
                        break;
                    // 战领奖励
                    case CURRENCY.Box:
                        // Box reward ids 1 to 3 go to slots 0 to 2, e.g. id 2 with count 5 adds 5
                        // to the middle tier.
                        counts[dropList[i].Reward.id - 1] += dropList[i].Reward.count;
                        break;
                }
            }
            // 更新数据
            countArr = counts;
        }

        public void OnObtainDrop(EndlessDrop data)
        {
            // A hidden panel skips the rebuild; OnClick rebuilds when it next opens.
            if (RewardInfoUI.activeInHierarchy)
            {
                Refresh();
            }
        }
    }
}
