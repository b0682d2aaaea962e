/*
 * Shows a panel listing the buffs the player already has. Clicking this object's own Button pauses
 * the wave, rebuilds the list and opens the panel; the back button hides the panel and restarts
 * the wave. The list is also rebuilt whenever EndlessRefreshBuffPreview is broadcast, even while
 * the panel is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using TowerDefense.Level;

namespace TeldeVio
{
    public class EndlessBuffPreview : MonoBehaviour
    {
        public GameObject Panel;
        public GameObject Content;
        public Button BackBtn;
        public Text NoBuffText;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
            BackBtn.onClick.AddListener(HideBuffPreview);
            EventCenter.Ins.Add(EventType.EndlessRefreshBuffPreview, Refresh);
            Panel.SetActive(false);
        }

        public void OnClick()
        {
            // New players cannot open the preview.
            if (GameConfig.IsNewbie)
            {
                return;
            }
            ShowBuffPreview();
        }

        private void Refresh()
        {
            ClearContent();
            List<EndlessBuffConfig> list = EndlessBuffManager.instance.BuffList;

            // 没有已有的buff
            if (list.Count == 0)
            {
                NoBuffText.gameObject.SetActive(true);
                return;
            }

            NoBuffText.gameObject.SetActive(false);
            // One item is instantiated for each owned buff, and rare drives both the quality and
            // the rarity display.
            for (int i = 0; i < list.Count; i ++)
            {
                GameObject go = Instantiate(Resources.Load<GameObject>("UI/BuffPreview/BuffItem"));
                go.transform.SetParent(Content.transform, false);
                SelectBuffIcon icon = go.GetComponent<SelectBuffIcon>();
                icon.SetIcon(list[i].Config.image);
                icon.SetQuality(list[i].Config.rare);
                icon.SetName(list[i].Config.name);
                icon.SetEffect(list[i].Config.brief);
                icon.SetRare(list[i].Config.rare);
            }
        }

        private void ClearContent()
        {
            // Iterates from the last child down, so each index stays valid while items are
            // destroyed.
            for (int i = Content.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(Content.transform.GetChild(i).gameObject);
            }
        }

        private void ShowBuffPreview()
        {
            // The wave stays paused until the back button calls HideBuffPreview.
            EndlessLevelManager.instance.PauseWave();

            Refresh();

            Panel.SetActive(true);
        }

        private void HideBuffPreview()
        {
            EndlessLevelManager.instance.RestartWave();
            Panel.SetActive(false);
        }
    }
}
