/*
 * Fills the settlement screen with icons for every drop obtained in the run, one at a time.
 * RefreshList waits 0.1 s, plays the end sound and starts a coroutine that adds an icon every 0.1
 * s. When a new row would fall outside the visible area, the grid scrolls upward.
 */
using System.Collections;
using System.Collections.Generic;
using TowerDefense.Level;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;

namespace TeldeVio
{
    public class EndlessSettlementPropList : MonoBehaviour
    {
        public GameObject ItemPrefab;
        public GameObject Grid;
        private GridLayoutGroup gridGroup;
        private RectTransform myRect;
        private RectTransform gridRect;

        private string iconPath = "UI/Props/";
        private string bgPath = "UI/Props/Di/";
        private float slowTime = 0.1f;

        private void Awake()
        {
            gridGroup = Grid.GetComponent<GridLayoutGroup>();
            gridRect = Grid.GetComponent<RectTransform>();
            myRect = GetComponent<RectTransform>();
        }
        public void RefreshList()
        {
            Invoke("StartLater", 0.1f);
        }

        void StartLater()
        {
            AudioSourceManager.Ins.Play(AudioEnum.End);
            StartCoroutine(ShowSlow());

        }
        IEnumerator ShowSlow()
        {
            List<EndlessDrop> allDrop = EndlessDropManager.Ins.GetAllObtainedDrop();
            for (int i = 0; i < allDrop.Count; i++)
            {
                // Gold gets one icon whatever its amount; other rewards get one icon per unit, so
                // a reward with count 3 adds three icons over 0.3 s.
                if (allDrop[i].Reward.type == Protobuf.CURRENCY.Gold)
                {
                    // The resource id is the numeric reward type alone for gold and "type_id"
                    // otherwise; the same id names both the icon and its background.
                    AddItem($"{(int)allDrop[i].Reward.type}");
                    yield return new WaitForSeconds(slowTime);
                    continue;
                }
                for (int j = 0; j < allDrop[i].Reward.count; j++)
                {
                    AddItem($"{(int)allDrop[i].Reward.type}_{allDrop[i].Reward.id}");
                    yield return new WaitForSeconds(slowTime);
                }
            }
        }

        void AddItem(string resId)
        {

            GameObject obj = GameObject.Instantiate(ItemPrefab);
            EndlessPropIcon item = obj.GetComponent<EndlessPropIcon>();
            Sprite icon = Resources.Load<Sprite>(iconPath + resId);
            Sprite bg = Resources.Load<Sprite>(bgPath + resId);
            item.SetIcon(icon);
            item.SetBg(bg);
            obj.transform.SetParent(Grid.transform, false);
            // Scrolls only when the grid is taller than this view and the new child starts a row.
            // With a constraint count of 4, that is children 5, 9, 13 and so on.
            if (gridRect.sizeDelta.y > myRect.sizeDelta.y && Grid.transform.childCount % gridGroup.constraintCount == 1)
            {
                // The target is the overflow height plus one item height, bringing the new row
                // into view over 0.2 s.
                gridRect.DOAnchorPosY(gridRect.sizeDelta.y - myRect.sizeDelta.y + (obj.transform as RectTransform).sizeDelta.y, 0.2f);
            }
        }
    }
}
