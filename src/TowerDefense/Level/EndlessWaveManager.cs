/*
 * Runs the endless mode's rounds for one level. InitPort loads the level's rounds and prepares the
 * boss HP bar for round 0, then StartWaves asks the boss to summon. When the summon-end event
 * arrives, each tunnel used by the round shows a portal, and a timer as long as the longest portal
 * starts the wave lines. Update ticks that timer. Once every started line has reported completion
 * and no agents are left, it moves to the next round after WaveInterval seconds, which repeats the
 * summon and portals. After the last round AllWaveCompleted is raised.
 */
using TeldeVio;
using Core.Utilities;
using MoreMountains.NiceVibrations;
using System.Collections;
using System.Collections.Generic;
using TowerDefense.Agents.Data;
using TowerDefense.Towers.Data;
using TowerDefense.UI.HUD;
using UnityEngine;

namespace TowerDefense.Level
{
    public class EndlessWaveManager : MonoBehaviour
    {
        public float SpeedScale { get; set; } = 1f;

        [Tooltip("Specify list in order")]
        public List<EndlessWave> waves = new List<EndlessWave> ();

        /// <summary>
        /// Round-wide values such as cooldown, boss name and resource are read from the first entry
        /// only.
        /// </summary>
        protected List<EndlessPortConfig> waveData; // 同一轮次的数据
        protected bool isWaveStarted;

        public List<MeshRenderer> TunelList; // 通道列表
        
        // Tunel 素材路径
        private string tunelMaterialPath = "UI/Endless/Tunel/tunel_";

        // 法阵路径
        private string faZhenPath = "UI/Endless/Tunel/EndlessFaZhen";

        private Dictionary<string, List<GameObject>> faZhenDic = new Dictionary<string, List<GameObject>>();

        // 法阵动画时长 * 3, 到时开始出怪
        private Core.Utilities.Timer faZhenRefreshTimer;

        /// <summary>
        /// The outer list holds the rounds in order and the inner list holds one round's tunnel
        /// configs; CurrentWaveIndex selects the round.
        /// </summary>
        public List<List<EndlessPortConfig>> LevelData { get; set; }
        public float WaveInterval { get; set; }
        public int TotalWaves { get; protected set; }
        public int CurrentWaveIndex { get; protected set; }

        public event System.Action AllWaveCompleted;

        // WaveLine 被当做： 世界波次（比如说当前第几个隧道的第几波怪）
        public int TotalWaveLines { get; set; }
        /// <summary>
        /// Raised by OneWaveCompleted and compared against TotalWaveLines in Update to detect the
        /// end of a round.
        /// </summary>
        public int CompletedWaveLine { get; protected set; }

        //   这里统计的是，个关卡中，当前隧道所有怪物的数量
        public int TotalEnemies { get; protected set; }

        // 目前己方已经生产的怪物数量
        public int SpawnedTotalEnemies { get; protected set; }

        //   当前该隧道剩余怪物数量 （己方还没有生产 + 屏幕上应到的 + 辅助机甲出生的）
        public int RemainEnemies { get; protected set; }

        public int Level { get; protected set; }

        #region Unity methods
        void Start () 
        {
            faZhenDic = new Dictionary<string, List<GameObject>>();
            // Tunnels start hidden and are shown only when RefreshFaZhen places a portal on them.
            HideTunel();

            // Both handlers are removed again in OnDestroy, so the event center holds no reference
            // to a destroyed manager.
            EventCenter.Ins.Add<float> (EventID.COLLISION_HIT_BASE, OnHit);
            EventCenter.Ins.Add<int> (EventID.SPAWN_FINISH, WaveLineFinish);
        }

        void OnDestroy()
        {
            EventCenter.Ins.Remove<float> (EventID.COLLISION_HIT_BASE, OnHit);
            EventCenter.Ins.Remove<int> (EventID.SPAWN_FINISH, WaveLineFinish);
        }

        void OnHit(float value)
        {
            // Damage that reaches the base is subtracted from the boss's HP bar.
            EndlessBossHPManager.instance.SetCurrentHP(EndlessBossHPManager.instance.CurrentHP - value);
        }

        #endregion

        #region Tunel

        public void HideTunel()
        {
            for (int i = 0; i < TunelList.Count; i++)
            {
                TunelList[i].gameObject.SetActive(false);
            }
        }

        public void ShowTunel()
        {
            for (int i = 0; i < TunelList.Count; i++)
            {
                TunelList[i].gameObject.SetActive(true);
            }
        }

        #endregion

        #region 初始化数据
        public virtual void StartWaves(int level)
        {
            SummonFaZhen();
        }

        public void InitPort(int level)
        {
            // The order matters: InitWaveData reads LevelData set by InitPortData, and RefreshBoss
            // reads waveData set by InitWaveData.
            InitPortData(level);
            InitWaveData();
            RefreshBoss();

            if (!GameConfig.IsNewbie) {
                // Boss skills come from the first config's resource id, and newbie mode skips them
                // entirely.
                var bossData  = TeldeVio.EndlessBossData.GetDataById(waveData[0].Config.resource);
                if (bossData != null)
                    EndlessBossSkillManager.instance.Init(bossData.skill);
            }
        }

        void InitPortData(int level)
        {
            Debug.Log($"--------------------- 开始第 {level} 关 ---------------------");

            this.Level = level; 
            LevelData = EndlessPortData.GetLevelWaveData(level);
            TotalWaves = LevelData.Count;
            CurrentWaveIndex = 0;

            EndlessBossHPManager.instance.Init ();
            // Removing before adding keeps a single subscription when InitPort runs again, so
            // enemies are not decremented twice.
            EndlessLevelManager.instance.DecrementEnemies -= DecrementEnemies;
            EndlessLevelManager.instance.DecrementEnemies += DecrementEnemies;

            // The check runs after LevelData, TotalWaves and the HP manager are already set, so an
            // empty level throws here rather than failing later on LevelData[0].
            if (LevelData.Count == 0) {
                throw new System.Exception ($"当前关卡：{level}, 没有关卡数据");
            }
        }

        #endregion

        #region 法阵召唤

        // 召唤法阵, 召唤结束后刷新法阵
        private void SummonFaZhen () 
        {
            // The handler removes itself on the first summon-end event, so each summon leads to
            // exactly one portal refresh.
            EventCenter.Ins.Add(EventID.ENDLESS_SUMMON_END, OnEndlessBossSummonEnd);
            EndlessBossCtrl.instance.ChangeState(EndlessBossActionState.Summon);
        }

        // 召唤Boss结束
        void OnEndlessBossSummonEnd()
        {
            EventCenter.Ins.Remove(EventID.ENDLESS_SUMMON_END , OnEndlessBossSummonEnd);

            // Hiding every tunnel first leaves visible only the tunnels this round uses.
            this.HideTunel();
            RefreshFaZhen();
        }
        
        // 刷新法阵
        void RefreshFaZhen()
        {
            float maxTime = 0;
            for (int i = 0; i < waveData.Count; i++)
            {
                // tunel is 1-based, so tunel 2 selects TunelList[1]. The portal id is appended to
                // both the material path and the prefab path.
                int tunelNumber = waveData[i].Config.tunel; // 第几条隧道
                int faZhenID = waveData[i].Config.tunel_bg; // 法阵Id

                // Tunel 素材显示
                TunelList[tunelNumber - 1].material = Resources.Load<Material>($"{tunelMaterialPath}{faZhenID}");
                // 加载法阵预设显示
                GameObject faZhen = GameObject.Instantiate(Resources.Load<GameObject>($"{faZhenPath}{faZhenID}"));
                faZhen.transform.SetParent(TunelList[tunelNumber - 1].gameObject.transform);
                faZhen.transform.localPosition = new Vector3(0, 1, 0);
                faZhen.transform.localScale = new Vector3(2, 2, 2);

                // 显示隧道
                TunelList[tunelNumber - 1].gameObject.SetActive(true);

                // The portal prefab must have a ParticleSystem on its first child.
                ParticleSystem ps = faZhen.transform.GetChild(0).GetComponent<ParticleSystem>();
                ps.Play();
                // Each portal lasts three times its particle duration (2 s gives 6 s); the timer
                // below waits for the longest.
                float portalTime = ps.main.duration * 3f;
                maxTime = Mathf.Max(maxTime, portalTime);
                Destroy(faZhen, portalTime);
            }

            // 法阵播放完成后开始出怪
            if (faZhenRefreshTimer == null) {
                // A pending timer is not replaced. Update ticks it and calls UpdateWave once
                // maxTime has passed, which is 0 when the round has no configs.
                faZhenRefreshTimer = new Core.Utilities.Timer (maxTime, UpdateWave);
            }
        }
        #endregion

        #region 事件
        // 标记该隧道出怪完成
        private void WaveLineFinish (int WaveLineId) 
        {
        }

        IEnumerator CloseFaZhen(int WaveLineId) 
        {
            yield return new WaitForSeconds(1);
            Debug.Log("当前列出怪完成,WaveLineId:" + WaveLineId);
            // WaveLineId is 1-based, like Config.tunel.
            TunelList[WaveLineId - 1].gameObject.SetActive(false);
        }

        #endregion 

        #region 其他
        public void DecrementEnemies (int count) {
            // Subscribed to EndlessLevelManager.DecrementEnemies in InitPortData; UpdateWave
            // resets RemainEnemies to TotalEnemies each round.
            RemainEnemies -= count;
        }

        // 获取隧道某条路径的终点
        public Vector3 GetWaveEndPos (int waveline) {
            // Here waveline is a 0-based index into waves, unlike the 1-based Config.tunel.
            return waves[waveline].StartingNode.GetNextNode().transform.position;
        }
        #endregion

        #region 刷新Boss (Refresh , Update)
        private void RefreshBoss()
        {
            // With 3 rounds, index 0 skips SwitchHP, index 1 calls SwitchHP(false) and index 2
            // calls SwitchHP(true); a single-round level calls SwitchHP(true) at index 0. The wave
            // counter below then shows the rounds left, which is 3 at index 0.
            if (CurrentWaveIndex > 0 || TotalWaves == 1)
                EndlessBossHPManager.instance.SwitchHP(CurrentWaveIndex == TotalWaves - 1);

            // 刷新Boss的总血量 (HP.Total)
            EndlessBossHPManager.instance.InitHP(EndlessPortData.GetWaveEnemiesTotalHP(this.Level, CurrentWaveIndex));

            // 对血条的文本进行设值
            EndlessBossHPManager.instance.SetBossInfo($"第{this.Level}关 {waveData[0].Config.boss_name}");

            // 刷新波次（关卡的）
            EndlessBossHPManager.instance.UpdateWave(TotalWaves - CurrentWaveIndex);

            EndlessBossHPManager.instance.ShowHP();
            EndlessScoreManager.instance.ShowScore();

            // 刷新Boss的掉落属性
            EndlessLevelManager.instance.DropRate = EndlessPortData.GetDropRate(this.Level, CurrentWaveIndex);
            var reward = EndlessPortData.GetDropReward(this.Level, CurrentWaveIndex);
            // When a round has no reward, DropCoin is set to 0.
            EndlessLevelManager.instance.DropCoin = reward != null ? reward.count :0;
        }

        void InitWaveData()
        {
            waveData = LevelData[CurrentWaveIndex];
            // Cooldown is stored in milliseconds, so 3000 becomes a 3 s delay between rounds.
            WaveInterval = (float)waveData[0].Config.cooldown / 1000;
            // Reset every round and later lowered in UpdateWave for destroyed lines.
            TotalWaveLines = waveData.Count;
            CompletedWaveLine = 0;
            SpawnedTotalEnemies = 0;
        }

        void UpdateWave()
        {
            // 只要游戏结束, 就停止接下来的操作了
            if (EndlessGameUI.instance.state == EndlessGameUI.State.GameOver)
                return;

            // 初始化波次配置
            TotalEnemies = EndlessPortData.GetWaveEnemiesCount(this.Level, CurrentWaveIndex);
            RemainEnemies = TotalEnemies;

            foreach (var wave in waveData) {
                // Destroyed lines are neither started nor counted, so Update does not wait for
                // them to complete.
                if (waves[wave.Config.tunel - 1].LineState == EndlessWaveLineState.Destroyed) {
                    TotalWaveLines--;
                } else {
                    var tunel = wave.Config.tunel - 1;
                    // The same line objects are reused every round, so removing before adding
                    // keeps one handler of each kind.
                    waves[tunel].WaveCompleted -= OneWaveCompleted;
                    waves[tunel].WaveCompleted += OneWaveCompleted;

                    waves[tunel].SpawnNewAgent -= SpawnNewAgent;
                    waves[tunel].SpawnNewAgent += SpawnNewAgent;

                    waves[wave.Config.tunel - 1].StartWave(wave);
                }
            }

            // If every line is destroyed, isWaveStarted stays false and Update never checks for
            // the round's end.
            if (TotalWaveLines != 0)
            {
                isWaveStarted = true;
                EndlessBossSkillManager.instance.Restart();
                EventCenter.Ins.BroadCast(EventID.START_SPAWN_ALL_WAVE);
            }
        }

        void SpawnNewAgent()
        {
            SpawnedTotalEnemies++;

            // 新手引导：比剩余怪物多的时候，提示连击
            if(GameConfig.IsNewbie) 
            {
                // Once three agents have spawned during the drag step, the flag is cleared and the
                // second wave is stopped. Otherwise, during the third-wave step, the check fires
                // once spawns reach half of TotalEnemies; with 10 enemies that is the 5th spawn.
                if (EndlessUIStart.instance.beginDragStep && SpawnedTotalEnemies >= 3) 
                {
                    EndlessUIStart.instance.beginDragStep = false;
                    EndlessLevelManager.instance.StopSecondWave();
                }
                else if (EndlessUIStart.instance.guideThirdWaveStep && (TotalEnemies - SpawnedTotalEnemies * 2) <= 0) 
                {
                    Debug.Log("延迟第三波生成完毕");
                    StartCoroutine(BroadCastCreateThirdWaveDone());
                }
            }
        }

        IEnumerator BroadCastCreateThirdWaveDone() 
        {
            yield return new WaitForSeconds(0.5f);
            EndlessUIStart.instance.guideThirdWaveStep = false;
            EventCenter.Ins.BroadCast(EventID.GUIDE_THIRD_WAVE_CREATE_DONE);
        }

        /// <summary>
        /// 使用药剂时 暂停怪物生成
        /// </summary>
        public void PauseAllWave()
        {
            // Acts on every entry in waves, including lines the current round does not use.
            foreach (var wave in waves)
            {
                wave.PauseWave();
            }
        }

        public void RestartAllWave()
        {
            foreach (var wave in waves)
            {
                wave.RestartWave ();
            }
        }

        void OneWaveCompleted()
        {
            CompletedWaveLine++;
        }

        public void Update()
        {
            // The timer is cleared after it fires, so UpdateWave runs once per refresh and
            // RefreshFaZhen can create a new timer.
            if (faZhenRefreshTimer != null && faZhenRefreshTimer.Tick (Time.deltaTime)) {
                faZhenRefreshTimer = null;
            }

            if (!isWaveStarted  || EndlessGameUI.instance.state == EndlessGameUI.State.GameOver) 
            {
                return;
            }

            // The round ends only when every started line has completed and no agent wave line
            // holds any agents; otherwise the method returns and checks again next frame.
            if (CompletedWaveLine >= TotalWaveLines ) 
            {
                foreach (var waveLine in AgentInsManager.instance.GetWaveLineList())
                {
                    if(waveLine.getAgentInsNum() != 0) 
                    {
                        return;
                    }
                }
                // The index is raised before the broadcast, so ROUND_SPAWN_END carries the next
                // round's index; finishing round 0 sends 1.
                CurrentWaveIndex++;

                TeldeVio.EndlessBuffManager.instance.UpdateBuffList(1);
                EndlessBossSkillManager.instance.Reset();
                EventCenter.Ins.BroadCast(EventID.ROUND_SPAWN_END, Level, CurrentWaveIndex);
                if (CurrentWaveIndex >= TotalWaves) {
                    SafelyCallSpawningCompleted();
                    return;
                }
                // Keeps Update from entering this block every frame while the coroutine waits.
                isWaveStarted = false;
                
                StartCoroutine (DelayToUpdateWave ());
            }
        }

        IEnumerator DelayToUpdateWave()
        {
            yield return new WaitForSeconds (WaveInterval);
            // This is the same order as InitPort followed by StartWaves: round data first, then
            // the boss bar, then the summon that leads to the portals.
            InitWaveData();
            RefreshBoss();
            SummonFaZhen();
        }

        #endregion
        
        protected virtual void SafelyCallSpawningCompleted()
        {
            // Stops Update from checking rounds; at this point CurrentWaveIndex equals TotalWaves,
            // so the wave counter shows 0.
            isWaveStarted = false;
            EndlessBossHPManager.instance.UpdateWave(TotalWaves - CurrentWaveIndex);
            if(AllWaveCompleted != null) {
                AllWaveCompleted ();
            }
        }

    }
}
