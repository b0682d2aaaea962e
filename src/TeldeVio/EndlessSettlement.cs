/*
 * Ends an endless run when the level manager reports completion. Init caches
 * EndlessLevelManager.Ins and subscribes Victory to LevelCompleted. Victory broadcasts the success
 * event and pauses the game; unless a stored favourite flag is non-zero, it first shows a
 * favourite panel whose callback leads to the same ShowPanel. ShowPanel builds the final panel
 * with the reached level, wave and score, and hides the in-game panel. ReturnToMainMenu resets
 * static state and loads the menu scene, and OnDestroy unsubscribes and unpauses the game UI.
 */
using TowerDefense.Level;
using TowerDefense.UI.HUD;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Core.Utilities;

using TowerDefense.Towers.Placement;

namespace TeldeVio
{
    public class EndlessSettlement : MonoBehaviour
    {
        public string menuSceneName = "MainManuScene";
        public AudioClip VictoryAudio;
        public AudioSource AudioSource;
        protected EndlessLevelManager levelManager;
        public Text FinalWaveText;
        public GameObject PropListUI;
        public GameObject SettlementUI;
        public GameObject EffectPrefabObject;

        private GameObject effectObj;
        /// <summary>
        /// 调用该方法初始化EndSCreen
        /// </summary>
        public void Init()
        {
            LazyLoad();
            // Removing before adding keeps a single subscription however often Init runs.
            levelManager.LevelCompleted -= Victory;
            levelManager.LevelCompleted += Victory;
        }
        public void ReturnToMainMenu()
        {
            // All running tweens are killed before the scene is unloaded.
            DOTween.Clear();
            // These are static values, which survive a scene load, so they are reset by hand
            // before returning to the menu; the grid opening price goes back to 200.
            EndlessUIStart.bFirstLoaded = false;
            EndlessUIStart.bGameStart = false;

            TowerPlacementGridEndless.GRID_OPENCASH = 200;
            SafelyUnsubscribe();
            
            SceneManager.LoadScene(menuSceneName);

        }

        protected void OpenEndGameScreen(bool victory)
        {
            if (!EndlessGameUI.instanceExists)
                return;

            // A tower still being placed is cancelled so it does not stay over the results screen.
            if (EndlessGameUI.Ins.state == EndlessGameUI.State.Building)
            {
                EndlessGameUI.Ins.CancelGhostPlacement();
            }
            GameObject go = Resources.Load<GameObject>("UI/Final/FinalPanel");
            var finalPanel = GameObject.Instantiate<GameObject>(go, GameObject.Find("UICamera/BottomCanvas").transform).GetComponent<FinalPanel>();
            // Level and wave come from the level manager, and the score from the stored total
            // rather than the rolling display.
            finalPanel.SetData($"成绩 {EndlessLevelManager.Ins.CurrentLevel}关 {EndlessLevelManager.Ins.WaveManager.CurrentWaveIndex}波", EndlessScoreData.CurrentScore);
            // The panel is handed PlayEffect as a callback to trigger the celebration particles.
            finalPanel.SetPlayEffectAC(PlayEffect);

            // The in-game panel is only faded to zero alpha and made non-interactable; it stays
            // active.
            var canvasGroup = GameObject.Find("UICamera/BottomCanvas/Panel").GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
        }

        void PlayEffect()
        {
            // The effect object is created on first use and reused after that; each call restarts
            // the particle system on its first child.
            if (effectObj == null)
            {
                effectObj = GameObject.Instantiate(EffectPrefabObject);
                var particleRoot = GameObject.Find("ParticleSystemObject");
                effectObj.transform.SetParent(particleRoot.transform, false);
                effectObj.transform.localPosition = new Vector3(0, -51.6f, 36.6f);
                effectObj.transform.localScale = new Vector3(6, 6, 6);
            }
            effectObj.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
        }
        /// <summary>
        /// 胜利逻辑
        /// </summary>

        protected void Victory()
        {
            EventCenter.Ins.BroadCast((int)EventEnum.EndlessGameSuccess);
            EndlessUIStart.Ins.Pause();
            // PlayerPrefs.GetInt returns 0 for a missing key, so the favourite panel keeps showing
            // until that key holds a non-zero value.
            if (PlayerPrefs.GetInt("GemBattleFavorite") == 0)
            {
                GameObject go = Resources.Load<GameObject>("UI/Favorite/FavoritePanel");
                var panel = GameObject.Instantiate<GameObject>(go, transform.parent.parent).GetComponent<FavoritePanelUI>();
                panel.SetAC(ShowPanel);
            }
            else
            {
                ShowPanel();
            }
           
        }

        void ShowPanel()
        {
            OpenEndGameScreen(true);
        }

        //场景里的所有UI层级的类都需要自行取消订阅事件
        protected void OnDestroy()
        {        
            SafelyUnsubscribe();

            //避免出现暂停界面已关闭但暂停状态没有成功退出的问题
            if (EndlessGameUI.instanceExists)
                EndlessGameUI.Ins.Unpause();
        }

        /// <summary>
        /// 帮助类，这个方法用于安全且重复地取消订阅关卡完成事件
        /// </summary>
        protected void SafelyUnsubscribe()
        {
            LazyLoad();

            // Removing a handler that is not subscribed has no effect, so a second call from
            // OnDestroy after ReturnToMainMenu changes nothing.
            levelManager.LevelCompleted -= Victory;
        }

        /// <summary>
        /// 帮助类，这个方法用于获取各UI类所需要的引用
        /// </summary>
        protected void LazyLoad()
        {
            // The reference is filled only once, and only when the manager exists.
            if (levelManager == null && EndlessLevelManager.instanceExists)
                levelManager = EndlessLevelManager.Ins;
        }

        private void RefreshFinalWave()
        {
            int level = EndlessLevelManager.Ins.CurrentLevel;
            int wave = EndlessLevelManager.Ins.WaveManager.CurrentWaveIndex;
            // For level 3, wave 7 this shows "第3关，第7波".
            FinalWaveText.text = $"第{level}关，第{wave}波";
        }

        private void RefreshPropList()
        {
            PropListUI.GetComponent<EndlessSettlementPropList>().RefreshList();
        }

    }
}
