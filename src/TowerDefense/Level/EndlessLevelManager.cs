/*
 * Runs the endless mode's level loop on top of a required EndlessWaveManager. StartLevel moves the
 * state to SpawningEnemies. BeginLevel then prepares the level's buff pool and ports, and either
 * shows a buff choice or starts the waves. The wave manager's AllWaveCompleted callback scores the
 * level, and Update waits until every wave has finished and no enemies remain. It then advances
 * CurrentLevel and begins the next level after two seconds, or moves to Win once CurrentLevel
 * passes EndlessPortData.MaxLevel. Enemy counts, currency, home bases and tunnel positions from
 * the starting and end nodes are kept here and reported through events, while newbie mode skips
 * the buff choice and the automatic advance.
 */
using DG.Tweening;
using TeldeVio;
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Health;
using Core.Utilities;
using Core.Economy;
using TowerDefense.Nodes;
using TowerDefense.Towers.Data;
using TowerDefense.Towers.Placement;
using TowerDefense.Economy;
using TowerDefense.UI.HUD;
using UnityEngine;
using MoreMountains.NiceVibrations;
namespace TowerDefense.Level
{
    /// <summary>
    /// Awake reads the EndlessWaveManager on the same object, so the component is required.
    /// </summary>
    [RequireComponent(typeof(EndlessWaveManager))]
    public class EndlessLevelManager : Singleton<EndlessLevelManager>
    {
        public float DropRate
        {
            get
            {
                return this.dropRate;
            }
            set
            {
                this.dropRate = value;
                // The setter writes each new value to the log.
                Debug.Log("设置了掉率" + this.dropRate);
            }
        }
 
        public int DropCoin
        {
            get
            {
                return this.dropCoin;
            }
            set
            {
                this.dropCoin = value;
            }
        }


        public EndlessWaveManager WaveManager { get; protected set; }
        public int NumberOfEnemies { get; protected set; }

        /// <summary>
        /// Level at which BeginLevel calls InitPort; later levels get InitPort from Update after
        /// the buff choice or from NewbieUpdateLevel, so each level's ports are initialized once.
        /// </summary>
        protected int startLevel { get; set; } = 1;
        public int CurrentLevel { get; set; } = 1;

        public int CompletedLevels { get; protected set; }
        public int SelectBuffNeedLevels { get; set; }
     
        public EndlessLevelManager()
        {

        }
        /// <summary>
        /// Size of the per-lane tower arrays; SetTowerAttID indexes them by a zero-based lane from
        /// 0 to 4.
        /// </summary>
        protected static readonly int MAX_TOWER = 5;
        protected int[] towerAttributeID = new int[MAX_TOWER];
        protected int[] towerLevel = new int[MAX_TOWER];
        /// <summary>
        /// Set to false to ask Update to start the current level's waves; Update sets it back to
        /// true at once, so the start happens on a single frame.
        /// </summary>
        private bool isBuffSelectCompleted = true;


        public event Action LevelCompleted;

  
        public LevelState EndlessLevelState { get; protected set; }

        public event Action<LevelState, LevelState> LevelStateChanged;
        public event Action<int> numberOfEnemiesChanged;
        public event Action<int> DecrementEnemies;

        public Currency Currency { get; protected set; }

        public TowerLibrary TowerLibrary;
        public int StartingCurrency;

        public int NumberOfHomeBasesLeft { get; protected set; }
        public int NumberOfHomeBases { get; protected set; }
        public event Action homeBaseDestroyed;

        public TowerPlacementGridEndless SelfPlacementArea;

        public CurrencyGainer CurrencyGainer;
        [Header("Setting will allow currency gain during the Intro and Pre-Build phase")]
        public bool alwaysGainCurrency;

        public PlayerHomeBase[] playerHomeBases => HomeBases;

        public PlayerHomeBase[] HomeBases;
  
        /// <summary>
        /// Set by the wave manager's AllWaveCompleted callback and cleared by UpdateLevel and
        /// NewbieUpdateLevel; Update advances only while it is true.
        /// </summary>
        private bool IsAllWaveCompleted;
  
        private float dropRate;

        private int dropCoin;

        public List<Node> StartingNodeList;
        public List<Node> EndNodeList;

        /// <summary>
        /// One-shot guards for the newbie guide: the first two level completions and the first
        /// StopSecondWave call each act only once.
        /// </summary>
        private bool isFirstLevelCompleted;
        private bool isSecondLevelCompleted;
        private bool isStopSecondWaveCompleted;

        /// <summary>
        /// Distance along z between the first starting node and the first end node, measured in
        /// Start; the same length is applied to every lane.
        /// </summary>
        private float tunelLength;
        private List<Vector3> homeBasePositionList;

        /// <summary>
        /// tunelId is one-based, so lane 1 reads entry 0. Entries are filled in Start, so this must
        /// not be called before Start has run.
        /// </summary>
        public Vector3 GetHomeBasePosition(int tunelId)
        {
            return this.homeBasePositionList[tunelId - 1];
        }

        /// <summary>
        /// tunelId is one-based. Worked example: with a starting node at z 20 and tunelLength 30,
        /// Top gives z 20, Center z 5 and Bottom z -10, which is the point GetHomeBasePosition
        /// returns for that lane; x and y always match the starting node.
        /// </summary>
        public Vector3 GetTunelWorldPosition(int tunelId, EndlessBossSkillTunelType tunelType)
        {
            Node node = this.StartingNodeList[tunelId - 1];
            Vector3 pos = node.transform.position;
            Vector3 tunelPosition = new Vector3(pos.x, pos.y, pos.z);
            float tunelOffset = 0f;
            switch (tunelType)
            {
                case EndlessBossSkillTunelType.Center:
                    tunelOffset = -(this.tunelLength / 2f);
                    break;
                case EndlessBossSkillTunelType.Bottom:
                    tunelOffset = -this.tunelLength;
                    break;
                case EndlessBossSkillTunelType.Top:
                    tunelOffset = 0;
                    break;
            }
            tunelPosition.z += tunelOffset;
            return tunelPosition;
        }

        /// <summary>
        /// Unlike the tunnel methods, index is zero-based into StartingNodeList; the starting node
        /// must carry an EndlessSwitchHomeBase component, whose returned node is passed back.
        /// </summary>
        public Node SwitchHomeBase(int index)
        {
            EndlessSwitchHomeBase endlessSwitchHomeBase = this.StartingNodeList[index].GetComponent<EndlessSwitchHomeBase>();
            return endlessSwitchHomeBase.SwitchHomeBase();
        }


        /// <summary>
        /// waveline is a zero-based index below MAX_TOWER; the ID and level stored for that lane
        /// are overwritten.
        /// </summary>
        public void SetTowerAttID(int waveline, int id, int lvl)
        {
            towerAttributeID[waveline] = id;
            towerLevel[waveline] = lvl;
        }

        /// <summary>
        /// Sets the balance to newBalance by adding the difference. A current balance of 120 and newBalance
        /// 50 adds -70.
        /// </summary>
        public void ResetCurrency(int newBalance)
        {
            int diff = newBalance - Currency.currentCurrency;
            Currency.AddCurrency(diff);
        }

        #region -----checkState-----

        /// <summary>
        /// True once the state is Win or Lose; every other state counts as still playing.
        /// </summary>
        public bool isGameOver { get { return EndlessLevelState == LevelState.Win || EndlessLevelState == LevelState.Lose; } }
        #endregion

        public virtual void IncrementNumberOfEnemies()
        {
            ++NumberOfEnemies;
            SafelyCallNumberOfEnemiesChanged();
        }

        /// <summary>
        /// Sums currentHealth over every entry in HomeBases; an empty array gives 0.
        /// </summary>
        public float GetAllHomeBasesHealth()
        {
            float totalHealth = 0;
            foreach (PlayerHomeBase homeBase in playerHomeBases)
            {
                totalHealth += homeBase.configuration.currentHealth;
            }
            return totalHealth;
        }


        public virtual void DecrementNumberOfEnemies()
        {
            --NumberOfEnemies;
            // Listeners are notified before the negative check, so they can receive -1 before the
            // count is clamped to 0.
            CallDecrementEnemies();
            SafelyCallNumberOfEnemiesChanged();

            if (NumberOfEnemies < 0)
            {
                Debug.LogError(
                    "[LEVEL] There should never be a negative number of enemies. Something broke!");
                NumberOfEnemies = 0;
            }

            // Win is reached here only if the last enemy dies while the state is still
            // AllEnemiesSpawned.
            if (NumberOfEnemies == 0 && EndlessLevelState == LevelState.AllEnemiesSpawned)
            {
                ChangeLevelState(LevelState.Win);
            }
        }

        public virtual void StartLevel()
        {
            EndlessPortData.Init();
            // Entering SpawningEnemies calls BeginLevel synchronously, so the first level's buff
            // pool and ports are set up before the coin generation mode starts.
            ChangeLevelState(LevelState.SpawningEnemies);
            SelfPlacementArea.startCoinGenMode();
        }

        #region -----changeStates-----

        protected override void Awake()
        {
            base.Awake();
            #region tower
            // Only attribute IDs are reset; towerLevel keeps the zeros it was allocated with.
            for (int i = 0; i < MAX_TOWER; i++)
            {
                towerAttributeID[i] = 0;
            }
            #endregion
            this.WaveManager = base.GetComponent<EndlessWaveManager>();
            this.WaveManager.AllWaveCompleted += this.AllWaveCompleted;
            EndlessLevelState = LevelState.Intro;
            NumberOfEnemies = 0;

            // Currency must exist before CurrencyGainer receives it; both home-base counts start
            // equal and only OnHomeBaseDestroyed lowers the remaining one.
            Currency = new Currency(StartingCurrency);
            CurrencyGainer.Initialize(Currency);

            NumberOfHomeBases = HomeBases.Length;
            NumberOfHomeBasesLeft = NumberOfHomeBases;
        }
        private void Start()
        {
            EndlessBuffSelect.instance.BuffSelectCompleted += this.OnBuffSelectCompleted;
            EndlessGameUI.instance.GameOverEvent += this.SafelyCallLevelCompleted;
            this.homeBasePositionList = new List<Vector3>();
            // StartingNodeList and EndNodeList must each hold at least one node; only the first
            // pair sets the length, and each home base sits one tunnel length back from its
            // starting node along z.
            this.tunelLength = Mathf.Abs(this.StartingNodeList[0].transform.position.z - this.EndNodeList[0].transform.position.z);
            for (int i = 0; i < this.StartingNodeList.Count; i++)
            {
                Vector3 homeBasePos = this.StartingNodeList[i].transform.position;
                this.homeBasePositionList.Add(new Vector3(homeBasePos.x, homeBasePos.y, homeBasePos.z - this.tunelLength));
            }
        }


        protected virtual void Update()
        {
            if (EndlessGameUI.instance.state == EndlessGameUI.State.GameOver)
            {
                return;
            }
            // Currency accrues in every state except Building and Intro, or in all states when
            // alwaysGainCurrency is set; after game over the early return stops it.
            if (this.alwaysGainCurrency || (!this.alwaysGainCurrency && this.EndlessLevelState != LevelState.Building && this.EndlessLevelState != LevelState.Intro))
            {
                this.CurrencyGainer.Tick(Time.deltaTime);
            }
            // Level 1 already had InitPort in BeginLevel, hence the CurrentLevel check before
            // starting the waves.
            if (!this.isBuffSelectCompleted)
            {
                this.isBuffSelectCompleted = true;
                if (this.CurrentLevel > this.startLevel)
                {
                    this.WaveManager.InitPort(this.CurrentLevel);
                }
                EndlessUIStart.instance.Restart();
                this.WaveManager.StartWaves(this.CurrentLevel);
            }
            // UpdateLevel is evaluated last and only when the other conditions hold, because it
            // increments CurrentLevel and schedules the next level. A false return means MaxLevel
            // was passed, which leads through AllEnemiesSpawned to Win. In newbie mode the level
            // never advances here.
            if (this.EndlessLevelState == LevelState.SpawningEnemies &&
                this.IsAllWaveCompleted &&
                this.NumberOfEnemies == 0 &&
                !GameConfig.IsNewbie &&
                !this.UpdateLevel())
            {
                this.ChangeLevelState(LevelState.AllEnemiesSpawned);
            }           
        }
      

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // WaveManager is assigned in Awake; the check avoids unsubscribing through a null
            // reference.
            if (this.WaveManager != null)
            {
                this.WaveManager.AllWaveCompleted -= this.AllWaveCompleted;
            }
        }

        /// <summary>
        /// The score uses CurrentLevel before UpdateLevel increments it. In newbie mode the first
        /// two completions pause the game and broadcast KillDone or ShowWarningTips. After the first, it returns
        /// without further handling.
        /// </summary>
        protected virtual void AllWaveCompleted()
        {
            this.IsAllWaveCompleted = true;
            int score = EndlessPortData.GetLevelScore(this.CurrentLevel);
            Debug.Log(string.Format("--------------------- 通过第{0}关，+{1}分 ---------------------", CurrentLevel, score));
            EndlessScoreManager.instance.AddScore(score);

            // The boss's skills and state are reset on every completion, in newbie mode too,
            // before any guide pause.
            EndlessBossSkillManager.instance.ClearSkillList();
            EndlessBossCtrl.instance.ChangeState(EndlessBossActionState.Death);
            // From the third completion on, newbie mode adds nothing beyond the score and the boss
            // reset.
            if (GameConfig.IsNewbie)
            {
                if (!this.isFirstLevelCompleted)
                {
                    this.isFirstLevelCompleted = true;
                    EndlessUIStart.instance.Pause();
                    EventCenter.Ins.BroadCast((int)GuideEventId.KillDone);
                    return;
                }
                if (!this.isSecondLevelCompleted)
                {
                    this.isSecondLevelCompleted = true;
                    EndlessUIStart.instance.Pause();
                    EventCenter.Ins.BroadCast((int)GuideEventId.ShowWarningTips);
                }
            }
        }

        #endregion

        #region game flow
        /// <summary>
        /// Returns false once CurrentLevel exceeds MaxLevel, leaving CurrentLevel one past it.
        /// Example: with MaxLevel 10, finishing level 10 sets CurrentLevel to 11 and returns false;
        /// otherwise BeginLevel follows after the delay.
        /// </summary>
        private bool UpdateLevel()
        {
            ++CurrentLevel;
            IsAllWaveCompleted = false;
            if (CurrentLevel > EndlessPortData.MaxLevel)
            {
                return false;
            }
            StartCoroutine(this.DelayToNextLevel());
            return true;
        }

        /// <summary>
        /// Advances a level at once, with no delay, buff choice or MaxLevel check, doing the
        /// buff-pool, port and wave setup itself.
        /// </summary>
        public void NewbieUpdateLevel()
        {
            ++CurrentLevel;
            EndlessBuffData.InitEndlessBuffPool(CurrentLevel);
            this.WaveManager.InitPort(this.CurrentLevel);
            IsAllWaveCompleted = false;
            EndlessUIStart.instance.Restart();
            this.WaveManager.StartWaves(this.CurrentLevel);
        }

        private IEnumerator DelayToNextLevel()
        {
            // WaitForSeconds uses scaled game time; BeginLevel checks for game over again because
            // it may have happened during the wait.
            yield return new WaitForSeconds(2f);
            this.BeginLevel();
        }

        private void BeginLevel()
        {
            if (EndlessGameUI.instance.state == EndlessGameUI.State.GameOver)
            {
                return;
            }
            EndlessBuffData.InitEndlessBuffPool(CurrentLevel);
            // Only the first level gets InitPort here; later levels get it in Update after the
            // buff is chosen.
            if (this.CurrentLevel == this.startLevel)
            {
                this.WaveManager.InitPort(this.CurrentLevel);
            }
            // Outside newbie mode the waves start only after the buff choice, through the
            // isBuffSelectCompleted flag and Update.
            if (!GameConfig.IsNewbie)
            {
                this.ShowSelectBuffUI();
                return;
            }
            EndlessUIStart.instance.Restart();
            this.WaveManager.StartWaves(this.CurrentLevel);
        }


        private void ShowSelectBuffUI()
        {
            // When the list comes back empty the choice is skipped and the flag makes Update start
            // the waves on its next frame.
            List<EndlessBuffConfig> buffList = EndlessBuffData.GetRandomBuffList(3);
            if(buffList.Count == 0)
            {
                isBuffSelectCompleted = false;
                return;
            }
            EndlessUIStart.instance.Pause();
            EndlessBuffSelect.instance.Refresh(buffList);


            EndlessBuffSelect.instance.ShowBuffUI();
        }
        /// <summary>
        /// Handler for EndlessBuffSelect.BuffSelectCompleted: it applies the chosen buff and leaves
        /// the wave start to Update through the flag.
        /// </summary>
        public void OnBuffSelectCompleted(int index)
        {
            isBuffSelectCompleted = false;
            EndlessBuffConfig endlessBuffConfig = EndlessBuffData.GetBuffByIndex(index);
            TeldeVio.EndlessBuffManager.instance.AddBuff(endlessBuffConfig);
            EventCenter.Ins.BroadCast(EventType.EndlessRefreshBuffPreview);
        }


        /// <summary>
        /// Re-entering the current state is ignored, so the event and the switch run only on real
        /// changes. Listeners hear of the change before its side effects run, and AllEnemiesSpawned
        /// passes straight on to Win, so two change events fire in a row.
        /// </summary>
        protected virtual void ChangeLevelState(LevelState newState)
        {
            if (EndlessLevelState == newState)
            {
                return;
            }
            LevelState oldState = EndlessLevelState;
            EndlessLevelState = newState;
            if (LevelStateChanged != null)
            {
                LevelStateChanged(oldState, newState);
            }

            switch (newState)
            {
                case LevelState.SpawningEnemies:
                    BeginLevel();
                    break;
                case LevelState.AllEnemiesSpawned:
                    ChangeLevelState(LevelState.Win);
                    break;
                case LevelState.Lose:
                    SafelyCallLevelCompleted();
                    break;
                case LevelState.Win:
                    SafelyCallLevelCompleted();
                    Debug.Log("--------------------- you are winner ！！！ ---------------------");
                    break;
            }
        }
        #endregion

        protected virtual void OnHomeBaseDestroyed(DamageableBehaviour homeBase)
        {
            // Only lowers the remaining count; NumberOfHomeBases stays at the original total.
            --NumberOfHomeBasesLeft;
            if (homeBaseDestroyed != null)
                homeBaseDestroyed();
        }

        /// <summary>
        /// Collects every drop before announcing completion; it is also subscribed to
        /// EndlessGameUI.GameOverEvent in Start.
        /// </summary>
        protected virtual void SafelyCallLevelCompleted()
        {
            EndlessDropManager.instance.PickUpAllDrop();
            if (LevelCompleted != null)
            {
                LevelCompleted.Invoke();
            }
        }

        protected virtual void SafelyCallNumberOfEnemiesChanged()
        {
            if (numberOfEnemiesChanged != null)
            {
                numberOfEnemiesChanged.Invoke(NumberOfEnemies);
            }
        }

        protected virtual void CallDecrementEnemies()
        {
            if (DecrementEnemies != null)
            {
                // Always reports a decrement of one enemy.
                DecrementEnemies.Invoke(1);
            }
        }

        #region 波数管理
        /// <summary>
        /// index is zero-based into WaveManager.waves. Only a spawning lane is affected: it becomes
        /// Destroyed, so repeat calls on it do nothing and TotalWaveLines drops once per lane.
        /// </summary>
        public void StopWaveLine(int index)
        {
            if (WaveManager.waves[index].LineState == EndlessWaveLineState.Spawning)
            {
                WaveManager.waves[index].StopWave();
                WaveManager.waves[index].LineState = EndlessWaveLineState.Destroyed;
                WaveManager.TotalWaveLines--;
            }
        }

        /// <summary>
        /// Pauses the UI, agent movement, spawning and attacking towers in that order; RestartWave
        /// resumes the same four in the same order.
        /// </summary>
        public void PauseWave()
        {
            EndlessUIStart.instance.Pause();
            AgentInsManager.instance.SetWaveLineCanMove(-1, false, false);
            WaveManager.PauseAllWave();
            EndlessGameUI.instance.SetAttackingTowerState(false);
        }

        public void RestartWave()
        {
            EndlessUIStart.instance.Restart();
            AgentInsManager.instance.SetWaveLineCanMove(-1, true, false);
            WaveManager.RestartAllWave();
            EndlessGameUI.instance.SetAttackingTowerState(true);
        }

        public void StopSecondWave()
        {
            // The pause happens only on the first call, but the DragStep guide event is broadcast
            // on every call.
            if (!this.isStopSecondWaveCompleted)
            {
                this.isStopSecondWaveCompleted = true;
                this.PauseWave();
            }
            EventCenter.Ins.BroadCast((int)GuideEventId.DragStep);
        }
        #endregion


    }
}
