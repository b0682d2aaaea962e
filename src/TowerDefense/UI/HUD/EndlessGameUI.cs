/*
 * Drives tower handling in the endless battle: it tracks every placed tower, runs the
 * Normal/Building/Paused/GameOver state machine, and turns pointer input into buying, selling,
 * moving, merging, swapping and skill drops. A tap in TrySelectTower selects a tower and at once
 * starts a drag: the original is hidden as towerToMove, a ghost (m_CurrentTower) is built from the
 * level's tower library, and the state becomes BuildingWithDrag. TryMoveGhost and MoveGhost then
 * move the ghost by raycasts, updating the shared m_CurrentArea and m_GridPosition, and
 * onEndTowerDrag reads them to decide what the drop does. Update ticks the timers, including the
 * delayed GameOverEvent after a column's base is destroyed, and recomputes light-tower bonuses
 * every frame.
 */
using System;
using System.Collections.Generic;
using Core.Input;
using TowerDefense.Towers;
using TowerDefense.Towers.Placement;
using TowerDefense.Level;
using TowerDefense.Nodes;
using DG.Tweening;
using JetBrains.Annotations;
using Core.Health;
using Core.Utilities;
using TeldeVio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Quaternion = UnityEngine.Quaternion;
using System.Linq;

namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// Scene singleton; every pointer ray here is cast from the camera found by name in Awake, not
    /// from a component on this object.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class EndlessGameUI : Singleton<EndlessGameUI>
    {
        /// <summary>
        /// Cap on towers in m_listTower: addTower disables the buy button when the count reaches
        /// it, delTower and enableRandomTowerBtn use it to allow buying again, and
        /// updateLightTowerAttRise derives its column count from it (20 / 3 = 6 with integer
        /// division).
        /// </summary>
        public readonly int MAX_TOWERNUM = 20;
        /// <summary>
        /// Sizes the first dimension of TowerDestroyArr and bounds the loops that stop every wave
        /// line on game over; DestroyTowerGrid uses the same column index xidx.
        /// </summary>
        public int TotalWaveLines { get; } = 5; //共有几条线
        /// <summary>
        /// Rows per column that DestroyTowerGrid can knock out; it is read in Awake to size
        /// TowerDestroyArr, so setting it later does not resize that array.
        /// </summary>
        public int AttackRowNumbers { get; set; } = 2;//可供攻击线共有几列

        /// <summary>
        /// Building and BuildingWithDrag both count as isBuilding; leaving Paused or GameOver
        /// through SetState puts Time.timeScale back to 1.
        /// </summary>
        public enum State
        {
            Normal,
            Building,
            Paused,
            GameOver,
            BuildingWithDrag
        }

        /// <summary>
        /// placementAreaMask feeds PlacementAreaRaycast and MoveGhostToCenter, waveLineMask the
        /// fire skill, battleAreaMask the bomb skill, and towerSelectionLayer every tower pick.
        /// </summary>
        public LayerMask placementAreaMask;         //用来组塔放置的区域
        public LayerMask waveLineMask;              //波次线区域
        public LayerMask battleAreaMask;            //攻击部队区域
        public LayerMask towerSelectionLayer;       //用来选塔的区域

        /// <summary>
        /// Fallback surface for MoveGhostOntoWorld when the ghost is off the grid and is not being
        /// hidden.
        /// </summary>
        public LayerMask ghostWorldPlacementMask;   //组塔选择区域 放置区外

        /// <summary>
        /// randomTowerBtn is overwritten in Awake with the button found under
        /// BottomCanvas/Panel/TowerBuyBtn; its EndlessRandomTower component is switched by
        /// disableRandomTowerBtn and enableRandomTowerBtn.
        /// </summary>
        public Button randomTowerBtn;               //组塔按钮
        public Button SkillTowerBtn;                //技能塔按钮

        /// <summary>
        /// Pooled prefabs for generateBloodText: crit wins over poison, and poison over the normal
        /// text.
        /// </summary>
        public TextMoveDoTween bloodText;            //飘字
        public TextMoveDoTween bloodPoison;            //飘字
        public TextMoveDoTween bloodCrit;            //飘字

        /// <summary>
        /// Found lazily under randomTowerBtn on the first successful buy, then greyed out and
        /// restored along with the button.
        /// </summary>
        protected TextMeshProUGUI towerPriceText;   //组塔金额显示
        /// <summary>
        /// Set while the buy button is disabled, so OnCurrencyChanged knows to try enabling it
        /// again.
        /// </summary>
        protected bool tdBuyDisable = false;        //组塔按钮禁用
        public State state { get; private set; } = State.Normal;
        /// <summary>
        /// Radius for the sphere casts in MoveGhostToCenter and MoveGhostOntoWorld.
        /// </summary>
        public float sphereCastRadius = 1f;
        /// <summary>
        /// Raised by SetState with (previous, new) only when the state actually changes.
        /// </summary>
        public event System.Action<State, State> stateChanged;
        /// <summary>
        /// Raised by OnCurrencyChanged when a change in money turns a ghost cell that was not
        /// placeable into a placeable one.
        /// </summary>
        public event System.Action ghostBecameValid;
        /// <summary>
        /// Raised with null by DeselectTower; nothing here raises it with a tower.
        /// </summary>
        public event System.Action<Tower> selectionChanged;

        /// <summary>
        /// Timers ticked by Update; the only entries added here come from ProcessFeatureTower for
        /// GrowUp towers.
        /// </summary>
        protected List<Timer> listTowerTimer = new List<Timer>();
        /// <summary>
        /// Maps a timer's timerID to its tower, so delTower can find and drop that tower's timer
        /// when the tower leaves.
        /// </summary>
        protected Dictionary<int, Tower> towerTimeDic = new Dictionary<int, Tower>();

        /// <summary>
        /// True while a ghost exists, in either build state.
        /// </summary>
        public bool HasTower { get { return m_CurrentTower != null; } }
        public Tower currentSelectedTower { get; private set; }
        /// <summary>
        /// Cell last computed by MoveGhostWithRaycastHit or set by RandomPlaceTower; (-1,-1) after
        /// a pointer move that missed the grid.
        /// </summary>
        public IntVector2 currentGrid { get { return m_GridPosition; } }
        public bool isTowerSelected { get {return currentSelectedTower!=null;} }
        public event System.Action GameOverEvent;

        /// <summary>
        /// The placed tower being dragged: hidden by startDragTower, shown and sold when the drop
        /// moves, swaps or consumes it, and shown and re-selected when the drop is cancelled.
        /// </summary>
        protected Tower towerToMove;

        /// <summary>
        /// All live towers; addTower and delTower maintain it, and the buy button, MinLevel, tower
        /// lookups and light bonuses all read it.
        /// </summary>
        protected List<Tower> m_listTower = new List<Tower>();    //记录场上的塔

        //塔升级和出现特效
        public GameObject TowerUpgradeEffectPrefab;
        public GameObject TowerAppearEffectPrefab;

        //塔upgrade和出现特效，引导用
        public GameObject TowerUpgradeEffectPrefabGuide;
        public GameObject TowerAppearEffectPrefabGuide;

        //特殊塔出现特效
        public GameObject fireAppearEffect1;
        public GameObject fireAppearEffect2;

        public GameObject waterAppearEffect1;
        public GameObject waterAppearEffect2;

        public GameObject woodAppearEffect1;
        public GameObject woodAppearEffect2;

        /// <summary>
        /// Lowest currentLevel among tracked towers, refreshed by addTower; 0 when the list is
        /// empty.
        /// </summary>
        public int MinLevel;

        /// <summary>
        /// Its material is cleared when a drag ends.
        /// </summary>
        public MeshRenderer temporaryMat;//用于临时换塔材质

        /// <summary>
        /// Last result of findDropTargetTower inside CheckTowerPlace.
        /// </summary>
        private Tower checkTowerPlaceTower;
        private Tower litTargetTower;
        /// <summary>
        /// Placement grid found in Start; used to switch off its can-place display even while
        /// m_CurrentArea is null after an off-grid move.
        /// </summary>
        private TowerPlacementGridEndless dragTowerPlacement;
        /// <summary>
        /// Wave line whose particle highlight is on while a fire skill ghost hovers over it.
        /// </summary>
        private WaveLineSelEffect currentEffect;

        /// <summary>
        /// Returns the area tagged PlaceTower whenever m_CurrentArea is null and caches it;
        /// MoveGhostOntoWorld clears m_CurrentArea, so this lookup can run again after an off-grid
        /// drag.
        /// </summary>
        public IPlacementArea selfTowerPlaceArea
        {
            get
            {
                if (m_CurrentArea == null)
                {
                    GameObject placeAreaGo = GameObject.FindGameObjectWithTag("PlaceTower");
                    if (placeAreaGo != null)
                        m_CurrentArea = placeAreaGo.GetComponent<IPlacementArea>();
                }
                return m_CurrentArea;
            }
        }

        /// <summary>
        /// Scans every tower for the lowest level, with -1 meaning nothing seen yet. Levels 3, 1, 2
        /// give 1; an empty list leaves -1, which Mathf.Max turns into 0.
        /// </summary>
        void UpdateMinLevelArr()
        {
            int minLevel = -1;
            for (int i = 0; i < m_listTower.Count; i++)
            {
                if (minLevel == -1 || m_listTower[i].currentLevel < minLevel)
                    minLevel = m_listTower[i].currentLevel;
            }

            MinLevel = Mathf.Max(minLevel,0);
        }
        //把一个塔加入到列表，塔放置时执行
        public void addTower(Tower t)
        {
            m_listTower.Add(t);
            UpdateMinLevelArr();
            // Rows 2 and up are the attack rows: a tower added at y = 2 or 3 starts in attack
            // mode, while one at y = 0 or 1 keeps whatever mode it already had.
            if (t.gridPosition.y >= 2)
                t.bInAttackMode = true;
            // Buying stops once the list holds MAX_TOWERNUM towers; delTower re-enables it when
            // the count drops from that cap.
            if (m_listTower.Count >= MAX_TOWERNUM)
                disableRandomTowerBtn();
        }

        /// <summary>
        /// Linear search returning the first tower at the cell or null; updateLightTowerAttRise
        /// calls it for every row-2 column each frame.
        /// </summary>
        public Tower FindTowerWithGridIdx(int x,int y)
        {
            foreach (Tower t in m_listTower)
                if (t.gridPosition.x == x && t.gridPosition.y == y)
                    return t;
            return null;
        }

        public bool towerInList(Tower t)
        {
            return m_listTower.Contains(t);
        }

        /// <summary>
        /// Sets CanAttack on every tracked tower; towers outside m_listTower are untouched.
        /// </summary>
        public void SetAttackingTowerState(bool canAttack)
        {
            foreach (Tower t in m_listTower)
                t.CanAttack = canAttack;
        }

        //删除一个塔，有塔冰冻时，把塔销毁时残留的timer删除
        public void delTower(Tower t)
        {

            //如果存在冰冻的塔
            foreach (var kv in towerTimeDic)
            {
                // Only the first dictionary entry pointing at t is handled: its Timer is removed
                // from listTowerTimer by matching timerID, then the key is removed. Both loops
                // break straight after removing, so neither collection is enumerated again after
                // it changes.
                if (kv.Value == t)
                {
                    foreach (Timer tm in listTowerTimer)
                    {
                        if (kv.Key == tm.timerID)
                        {
                            listTowerTimer.Remove(tm);
                            break;
                        }
                    }
                    towerTimeDic.Remove(kv.Key);
                    break;
                }
            }
            // oldCount is read before removal: only a drop from exactly MAX_TOWERNUM tries to
            // re-enable buying, and enableRandomTowerBtn still checks money and the count itself.
            int oldCount = m_listTower.Count;
            m_listTower.Remove(t);
            if (oldCount == MAX_TOWERNUM)
                enableRandomTowerBtn();
        }

        //塔重开时，移除所有timer
        public void restartLevel()
        {
            // Forgets towers and timers without destroying or selling any tower object.
            m_listTower.Clear();
            listTowerTimer.Clear();
            towerTimeDic.Clear();
        }

        //查找相同的塔
        public Tower findSameLvlTower(Tower t)
        {
            // Excludes t itself by reference and returns the first other tower, in list order,
            // with equal level and name, or null.
            foreach (Tower to in m_listTower)
            {
                //查找 同一个实例，等级相同，名字相同的 塔
                if (to != t && to.currentLevel == t.currentLevel && to.towerName == t.towerName)
                    return to;
            }
            return null;
        }


        /// <summary>
        /// Cell under the ghost; reset to (-1,-1) at the start of each MoveGhost and overwritten on
        /// a grid hit.
        /// </summary>
        IntVector2 m_GridPosition;
        Camera m_Camera;
        /// <summary>
        /// The ghost shown while building; created by SetUpGhostTower and destroyed by
        /// CancelGhostPlacement.
        /// </summary>
        TowerPlacementGhost m_CurrentTower;
        /// <summary>
        /// Placement area under the last ghost move; MoveGhostOntoWorld sets it to null, while
        /// MoveGhostWithRaycastHit, selfTowerPlaceArea and RandomPlaceTower set it again.
        /// </summary>
        IPlacementArea m_CurrentArea;
        /// <summary>
        /// Whether the last grid move both fit and was affordable; OnCurrencyChanged compares
        /// against it before raising ghostBecameValid.
        /// </summary>
        bool m_GhostPlacementPossible;

        //进入build，wait状态下，不执行tower message
        public bool isBuilding { get { return state == State.Building || state==State.BuildingWithDrag ; } }

        /// <summary>
        /// Works with or without a ghost and ends in Normal with no selection, which is why drop
        /// handlers call it before changing towers further.
        /// </summary>
        public void CancelGhostPlacement()
        {
            if (m_CurrentTower)
            {
                Destroy(m_CurrentTower.gameObject);
            }

            m_CurrentTower = null;
            SetState(State.Normal);
            DeselectTower();
        }

        //从建造模式进入拖拽模式
        public void ChangeToDragMode()
        {
            // Accepts either build state as the start; when already dragging, SetState ignores the
            // same-state call.
            if (!isBuilding)
            {
                throw new InvalidOperationException("Trying to return to Build With Dragging Mode when not in Build Mode");
            }

            SetState(State.BuildingWithDrag);
        }

        //从拖拽模式返回建造模式
        public void ReturnToBuildMode()
        {
            // Accepts either build state; when already in Building, SetState ignores the
            // same-state call.
            if (!isBuilding)
            {
                throw new InvalidOperationException("Trying to return to Build Mode when not in Drag Mode");
            }

            SetState(State.Building);
        }

        private void SetState(State newState)
        {
            // Same-state calls return before any side effect, so stateChanged never fires with
            // equal arguments.
            if (state == newState)
                return;

            State previousState = state;
            // Leaving Paused or GameOver puts the time scale back to 1.
            if (previousState == State.Paused || previousState == State.GameOver)
                Time.timeScale = 1f;

            switch (newState)
            {
                case State.Paused:
                case State.GameOver:
                    // A ghost in Building (not BuildingWithDrag) is cancelled first. Its nested
                    // SetState(Normal) fires (Building, Normal); this call then continues with the
                    // previousState captured above and fires (Building, Paused) or (Building,
                    // GameOver).
                    if (previousState == State.Building)
                        CancelGhostPlacement();
                    Time.timeScale = 1f;
                    // The goto joins the shared assignment branch; any value outside the five
                    // named states reaches default and throws.
                    goto case State.Normal;
                    case State.Normal:
                    case State.Building:
                    case State.BuildingWithDrag:
                    state = newState;
                    stateChanged?.Invoke(previousState, state);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("newState", newState, null);
            }
        }
        public void GameOver()
        {
            SetState(State.GameOver);
        }

        public void Pause()
        {
            SetState(State.Paused);
        }

        public void Unpause()
        {
            SetState(State.Normal);
        }

        /// <summary>
        /// Only from Normal; an existing ghost is destroyed before the new one is built, so at most
        /// one ghost exists.
        /// </summary>
        public void SetToDragMode([NotNull] Tower towerToBuild)
        {
            if (state != State.Normal)
            {
                throw new InvalidOperationException("Trying to enter drag mode when not in Normal mode");
            }

            if (m_CurrentTower != null)
            {
                CancelGhostPlacement();
            }
            SetUpGhostTower(towerToBuild);
            SetState(State.BuildingWithDrag);
        }

        //组塔拉拽... dragTower为拖拽时放置的原有塔
        public void startDragTower(Tower towerOld)
        {
            // The dragged tower's kind is found in the level's library by towerName and
            // instantiated under this object; the first match wins. If no entry matches,
            // towerToBuild stays null and SetUpGhostTower throws.
            Tower towerToBuild=null;
            List<Tower> towerLib = EndlessLevelManager.instance.TowerLibrary;
            foreach (Tower t in towerLib)
            {
                if (t.towerName == towerOld.towerName)
                {
                    towerToBuild = Instantiate(t, transform);
                    break;
                }
            }
            // The original's level and object are kept so the drop can merge, swap, move or
            // restore it; here it is only hidden, not removed from m_listTower.
            dragTowerLevel = towerOld.currentLevel;
            towerOld.showTower(false);
            towerToMove = towerOld;
            // SetToDragMode requires Normal, which SelectTower has already checked; for a bomb
            // skill tower the ghost then shows its attack area at the dragged level and attribute
            // from the start of the drag.
            SetToDragMode(towerToBuild);
            //显示特殊塔攻击区
            if (towerOld.towerFeature == EFeatureTower.Skill_Bomb)
                m_CurrentTower.SetAttackArea(dragTowerLevel, towerOld.attributeId);

        }
        //进入组塔状态
        public void SetToBuildMode([NotNull] Tower towerToBuild)
        {
            // Same guard and ghost replacement as SetToDragMode, but ending in Building.
            if (state != State.Normal)
            {
                throw new InvalidOperationException("Trying to enter Build mode when not in Normal mode");
            }

            if (m_CurrentTower != null)
            {
                CancelGhostPlacement();
            }
            SetUpGhostTower(towerToBuild);
            SetState(State.Building);
        }

        //是否能放置在自由攻击区
        protected bool isFreeAttackGrid(PointerInfo pinfo)
        {

            // An occupied cell under the raw pointer fails first. The cell test then uses
            // m_GridPosition from the last ghost move, not this pointer; a move that missed the
            // grid left it at (-1,-1), which fails the sign check.
            UIPointer wrappedPointer = WrapPointer(pinfo);

            //不让放塔到塔上
            Tower tower = PickTowerInGrid(wrappedPointer);
            if (tower != null)
                return false;

            if (m_GridPosition.x >= 0 && m_GridPosition.y >= 0
                && m_CurrentArea.isFreeAtackPos(m_GridPosition.x, m_GridPosition.y))
                return true;
            return false;
        }

        //是否能放置在等待购买区
        protected bool isWaitBuyAttackGrid(PointerInfo pinfo)
        {
            // Same steps as isFreeAttackGrid, but asks the area whether the cell is a wait-to-buy
            // cell.
            UIPointer wrappedPointer = WrapPointer(pinfo);

            Tower tower = PickTowerInGrid(wrappedPointer);
            if (tower != null)
                return false;

            if (m_GridPosition.x >= 0 && m_GridPosition.y >= 0
                && m_CurrentArea.isWaitBuyGrid(m_GridPosition.x, m_GridPosition.y))
                return true;
            return false;
        }

        //可融合
        protected bool isValidateCombineTarget(PointerInfo pinfo)
        {
            // Merging is considered only when the ghost is missing or not on a fitting cell, i.e.
            // over another tower. Example: dragging a level-2 tower named N onto another level-2 N
            // returns true; onto a level-3 N, or back onto itself, returns false.
            if ((!m_CurrentTower) || (!IsGhostAtValidPosition()))
            {
                if (towerToMove.isAtMaxLevel)
                    return false;           //满级的塔无法融合，在末尾添加新塔无效

                UIPointer wrappedPointer = WrapPointer(pinfo);
                //选中位置的具体塔
                Tower tower = PickTowerInGrid(wrappedPointer);
                //没有可供融合的塔，或拖动的塔，等级名字不一致
                if ((tower) && tower != towerToMove)
                {
                    int curGhostLvl = dragTowerLevel;   //将要融合塔的等级
                    if (towerToMove && tower.currentLevel == curGhostLvl
                        && tower.towerName == towerToMove.towerName)
                        return true;
                }
            }
            return false;
        }

        //判断塔是否可置换
        protected bool IsSubstitute(PointerInfo pinfo)
        {
            // A swap needs a different tower under the pointer, both towers without a feature and
            // both in attack mode.
            if ((!m_CurrentTower) || (!IsGhostAtValidPosition()))
            {
                UIPointer wrappedPointer = WrapPointer(pinfo);
                //选中位置的具体塔
                Tower tower = PickTowerInGrid(wrappedPointer);
                //两个都是天选塔，并且都是攻击塔
                if (tower && tower != towerToMove && towerToMove)
                    if (tower.towerFeature == EFeatureTower.NULL && towerToMove.towerFeature == EFeatureTower.NULL
                        && tower.bInAttackMode && towerToMove.bInAttackMode)
                        return true;
            }
            return false;
        }
        protected bool IsSubstituteGuide(PointerInfo pinfo)
        {
            // Guide variant of IsSubstitute without the attack-mode condition.
            if ((!m_CurrentTower) || (!IsGhostAtValidPosition()))
            {
                UIPointer wrappedPointer = WrapPointer(pinfo);
                //选中位置的具体塔
                Tower tower = PickTowerInGrid(wrappedPointer);
                //两个都是天选塔
                if (tower && tower != towerToMove && towerToMove)
                    if (tower.towerFeature == EFeatureTower.NULL && towerToMove.towerFeature == EFeatureTower.NULL)
                        return true;
            }
            return false;
        }

        //查找不是母塔的被选中塔的名字
        protected string getTargetTowerName(PointerInfo pinfo)
        {
            //如果拖动的不是原地
            if (m_CurrentTower == null || (!IsGhostAtValidPosition()))
            {
                //选中位置的具体塔
                UIPointer wrappedPointer = WrapPointer(pinfo);
                Tower tower = PickTowerInGrid(wrappedPointer);

                //如果选中位置有塔，且选中位置塔不是母塔
                if (tower != null && tower != towerToMove)
                    return tower.towerName;
            }
            // Returns an empty string when no other tower is under the pointer; CopyTargetTower
            // tests the length of the result.
            return "";
        }

        protected void growUpTower(Tower tower)
        {
            // Draws up to 21 random towers in all (one before the loop, up to 20 inside) looking
            // for one with no feature; once the count runs out it takes getRTower instead and logs
            // an error. The chosen kind then replaces the old tower one level higher through
            // DisplaceTower.
            Tower newTower = EndlessRandomTower.instance.GetRandomTower(EFeatureTower.NULL, false);
            int count = 20; //随机到特殊塔最多次数.
            while (newTower.towerFeature != EFeatureTower.NULL)
            {
                newTower = EndlessRandomTower.instance.GetRandomTower(EFeatureTower.NULL, false);
                count--;
                if (count <= 0)
                {
                    newTower = EndlessRandomTower.instance.getRTower();
                    Debug.LogError("超级循环发生了.");
                    break;
                }
            }
            DisplaceTower(newTower, tower, 1);
        }

        public void DestroyTowerGrid(int xidx)
        {
            bool allDestroyed;
            // Knocks out one row per call in column xidx, the first i not yet marked. Index i maps
            // to grid row 3 - i, so the first call removes row 3 and the second row 2.
            for (int i = 0; i < AttackRowNumbers; i++)
            {
                if (!TowerDestroyArr[xidx, i])
                {
                    // Agents already on this wave line are pointed at the node returned by
                    // SwitchHomeBase.
                    Node n = EndlessLevelManager.instance.SwitchHomeBase(xidx);
                    //切换下一个节点
                    WaveLineAgentInsMgr[] linesAgentList = AgentInsManager.instance.GetWaveLineList();
                    for (int j = 0; j < linesAgentList[xidx].listAgent.Count; j++)
                         linesAgentList[xidx].listAgent[j].ChangeNextNode(n);
                    TowerDestroyArr[xidx, i] = true;
                    //删除塔
                    Tower t = FindTowerWithGridIdx(xidx, 3 - i);
                    if (t)
                    {
                        delTower(t);
                        t.Sell();
                    }
                    //设置格子消失
                    if (m_CurrentArea != null)
                        m_CurrentArea.SetDestroyedGrid(xidx, 3 - i);
                    // Only one row is destroyed per call.
                    break;
                }
            }
            //是否可以切换家
            allDestroyed = true;
            for (int i = 0; i < AttackRowNumbers; i++)
            {
                if (!TowerDestroyArr[xidx, i])
                {
                    allDestroyed = false;
                    break;
                }
            }
            //如果家全部销毁
            if (allDestroyed)
            {
                //关闭所有波次线
                for (int i = 0; i < TotalWaveLines; i++)
                    EndlessLevelManager.instance.StopWaveLine(i);
                //所有人都死掉
                WaveLineAgentInsMgr[] linesAgentList = AgentInsManager.instance.GetWaveLineList();
                // Each inner loop keeps calling PlayDeath on element 0 and ends only as agents are
                // taken out of listAgent.
                for (int j = 0; j < linesAgentList.Length; j++)
                    while (linesAgentList[j].listAgent.Count > 0)
                        linesAgentList[j].listAgent[0].PlayDeath();
                GameOver();
                // SetState(GameOver) has just set Time.timeScale to 1, so the 1.2 s counted from
                // Time.deltaTime in Update are not slowed by an earlier pause.
                overTimer = new Timer(1.2f, SafelyCallGameOverEvent);

            }
        }

        private Timer overTimer;
        /// <summary>
        /// Per column and row, whether DestroyTowerGrid has removed that row; sized
        /// [TotalWaveLines, AttackRowNumbers] in Awake.
        /// </summary>
        private bool[,] TowerDestroyArr;
        /// <summary>
        /// Handler registered in Start for ALL_HEART_LOSE: clears boss skills, shows the boss HP at
        /// 0, then ends the game the same way a fully destroyed column does, with the same 1.2 s
        /// delay before GameOverEvent.
        /// </summary>
        private void AllHeartLose()
        {
            EndlessBossSkillManager.instance.ClearSkillList();
            EndlessBossHPManager.instance.SwitchHP(true);
            EndlessBossHPManager.instance.SetCurrentHP(0);
            //关闭所有波次线
            for (int j = 0; j < TotalWaveLines; j++)
                EndlessLevelManager.instance.StopWaveLine(j);
            //移除所有agent
            WaveLineAgentInsMgr[] linesAgentList = AgentInsManager.instance.GetWaveLineList();
            // Here the state becomes GameOver before the agents die, the reverse of the order in
            // DestroyTowerGrid.
            GameOver();
            for (int j = 0; j < linesAgentList.Length; j++)
                while (linesAgentList[j].listAgent.Count > 0)
                    linesAgentList[j].listAgent[0].PlayDeath();
            overTimer = new Timer(1.2f, SafelyCallGameOverEvent);
        }

        /// <summary>
        /// Clears overTimer after firing so Update stops ticking it.
        /// </summary>
        private void SafelyCallGameOverEvent()
        {
          
            if (GameOverEvent != null)
                GameOverEvent();
            overTimer = null;
        }

        /// <summary>
        /// Plain ghosts return early; fire and bomb ghosts broadcast UI_SkillTower with true. Other
        /// feature towers, and a missing ghost, broadcast nothing.
        /// </summary>
        public void CheckAllCanPlace()
        {
            if (m_CurrentTower != null)
            {
                if (m_CurrentTower.controller.towerFeature == EFeatureTower.NULL)
                {
                    return;
                }
                if(m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Fire || m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Bomb)
                {
                    EventCenter.Ins.BroadCast<bool>(EventCenter.EventType.UI_SkillTower, true);
                }        
            }
        }
        /// <summary>
        /// Counterpart of CheckAllCanPlace: broadcasts false for fire and bomb ghosts, then
        /// switches off the grid's can-place renderer, finding the grid by tag when m_CurrentArea
        /// was cleared by an off-grid move.
        /// </summary>
        public void CloseCanPlaceRenderer()
        {
            if (m_CurrentTower && m_CurrentTower.controller)
            {
                if ((m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Fire || m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Bomb))
                {
                    EventCenter.Ins.BroadCast<bool>(EventCenter.EventType.UI_SkillTower, false);
                }
            }
            if (m_CurrentArea != null)
            {
                (m_CurrentArea as TowerPlacementGridEndless).CloseCanPlaceRenderer(); 
            }
            else
            {
                GameObject placeAreaGo = GameObject.FindGameObjectWithTag("PlaceTower");
                if (placeAreaGo != null)
                {
                    IPlacementArea placeArea = placeAreaGo.GetComponent<IPlacementArea>();
                    (placeArea as TowerPlacementGridEndless).CloseCanPlaceRenderer();
                }
            }

        }
        /// <summary>
        /// Updates highlights while dragging. With a target tower, a plain ghost over an
        /// attack-mode tower asks the grid to show the cell as not placeable, and otherwise the
        /// target is lit. Without a target, a free attack cell gets the can-place display for the
        /// dragged tower, and any other cell clears all highlights. Off the grid, plain ghosts only
        /// clear the grid display.
        /// </summary>
        public void CheckTowerPlace(PointerInfo pointerInfo)
        {
            if (m_CurrentArea != null && m_CurrentArea is TowerPlacementGridEndless)
            {
                // findDropTargetTower returns any tower when the dragged tower is in attack mode,
                // and otherwise only one with the same name and level.
                checkTowerPlaceTower = findDropTargetTower(pointerInfo);
                if (checkTowerPlaceTower != null)
                {
                    if(m_CurrentTower.controller.towerFeature == EFeatureTower.NULL)
                    {
                        if (checkTowerPlaceTower.bInAttackMode)
                        {
                            (m_CurrentArea as TowerPlacementGridEndless).CheckCanPlaceUpdate(m_GridPosition.x, m_GridPosition.y, false, "");
                            return;
                        }

                        // A target is lit only while the dragged tower is outside attack mode,
                        // where findDropTargetTower returned it as a same-name, same-level
                        // merge target.
                        if (!towerToMove.bInAttackMode)
                        {
                            if (litTargetTower == null)
                            {
                                // litTargetTower is the single tower currently lit with
                                // SetCanPlace(true). When the target changes, the old one is
                                // switched off first, so at most one is lit.
                                litTargetTower = checkTowerPlaceTower;
                                litTargetTower.currentTowerLevel.SetCanPlace(true);
                            }
                            else if (litTargetTower != checkTowerPlaceTower)
                            {
                                litTargetTower.currentTowerLevel.SetCanPlace(false);
                                litTargetTower = checkTowerPlaceTower;
                                litTargetTower.currentTowerLevel.SetCanPlace(true);
                            }
                        }

                    }
                    else if (m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Fire || m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Bomb)
                    {
                        // Fire and bomb ghosts light any returned target, using the same swap that
                        // keeps at most one tower lit.
                        if (litTargetTower == null)
                        {
                            litTargetTower = checkTowerPlaceTower;
                            litTargetTower.currentTowerLevel.SetCanPlace(true);
                        }
                        else if (litTargetTower != checkTowerPlaceTower)
                        {
                            litTargetTower.currentTowerLevel.SetCanPlace(false);
                            litTargetTower = checkTowerPlaceTower;
                            litTargetTower.currentTowerLevel.SetCanPlace(true);
                        }
                    }
                }
                else
                {
                    // (-1,-1) from a move that missed the grid fails here and clears everything.
                    if (m_GridPosition.x >= 0 && m_GridPosition.y >= 0)
                    {
                        if (m_CurrentArea.isFreeAtackPos(m_GridPosition.x, m_GridPosition.y))
                        {
                            // Only plain ghosts update the free-cell display; skill ghosts over a
                            // free cell leave it as it was.
                            if (m_CurrentTower.controller.towerFeature == EFeatureTower.NULL)
                            {
                                (m_CurrentArea as TowerPlacementGridEndless).CheckCanPlaceUpdate(m_GridPosition.x, m_GridPosition.y, true, towerToMove.towerName);
                            }
                        }
                        else
                        {
                            CloseCanPlace();
                        }
                    }
                    else
                    {
                        CloseCanPlace();
                    }
                }
            }
            else
            {
                // Here m_CurrentArea is null or not the endless grid, so the grid cached in Start
                // is used instead.
                if(m_CurrentTower.controller.towerFeature == EFeatureTower.NULL)
                {
                    dragTowerPlacement.CloseCanPlace();
                }
            }

        }

        /// <summary>
        /// Turns off the grid display and the lit tower, then forgets that tower so the next target
        /// is lit fresh.
        /// </summary>
        private void CloseCanPlace()
        {
            dragTowerPlacement.CloseCanPlace();

            if (litTargetTower != null)
            {
                litTargetTower.currentTowerLevel.SetCanPlace(false);
                litTargetTower = null;
            }
        }

        /// <summary>
        /// Without a dragged tower, nothing counts as a drop target.
        /// </summary>
        protected Tower findDropTargetTower(PointerInfo pinfo)
        {
            UIPointer wrappedPointer = WrapPointer(pinfo);

            Tower tower = PickTowerInGrid(wrappedPointer);
            if (tower != null)
            {
                if (towerToMove != null)
                {
                    if (towerToMove.bInAttackMode)
                        return tower;
                    else
                    {
                        if (tower.currentLevel == dragTowerLevel
                            && tower.towerName == towerToMove.towerName)
                            return tower;
                    }
                }
                else
                {
                    return null;
                }

            }
            return null;
        }

        /// <summary>
        /// Level of the dragged tower; PlaceGhost applies it to the new tower and then resets it to
        /// 0.
        /// </summary>
        protected int dragTowerLevel = 0;   //拖动地面塔的等级
        /// <summary>
        /// Screen offset from the pointer to the grabbed tower's centre, set by
        /// CalSelTowerScreenOffset; MoveGhost and SkillPlayEndDrag add it to the pointer so the
        /// ghost keeps the grab point.
        /// </summary>
        protected Vector2 selTowerOffset;  //原地塔的偏移屏幕中心的距离
        protected bool bLoaded;

        //拖拽结束换塔
        public void onEndTowerDrag(PointerInfo pointerInfo)
        {
            // Checks run in a fixed order and the first match wins: guide mode, merge onto a
            // matching tower, move to a free attack cell (plain towers only), swap of two attack
            // towers, skill drop; anything else restores the original.
            bool bPlaceSkill = false;

            //租塔结束，取消塔材质
            if (temporaryMat != null)
            {
                temporaryMat.material = null;
            }

            //如果量tower不存在，直接返回
            if (m_CurrentTower == null || m_CurrentTower.controller == null)
            {
                // Without a ghost or its controller there is nothing to place, so the original is
                // shown again.
                CancelPlaceTower(pointerInfo);
                return;
            }

            if (m_CurrentTower.controller.towerFeature != EFeatureTower.NULL)
                bPlaceSkill = true;

           
            // In the guide only swaps are accepted; any other drop restores the tower and tells
            // GuideCtrl.
            if (GameConfig.IsNewbie)   //新手引导时的逻辑
            {
                bool bIsSub = false;
                if (EndlessLevelManager.instanceExists && IsSubstituteGuide(pointerInfo))
                {
                    bIsSub = CheckCanChangePos(pointerInfo);
                }

                if (bIsSub == true)
                {
                    GuideCtrl.Ins.DragDone();
                    Debug.Log("交换了位置");
                }
                else
                {
                    GuideCtrl.Ins.EndDrag11_1();    //放在火塔右边 
                    CancelPlaceTower(pointerInfo);
                    Debug.Log("没有放置在火塔上");
                }

                return;
            }

            //融合
            if (isValidateCombineTarget(pointerInfo))
            {
                // TryPlaceTower reaches BuyTower's merge branch here, because
                // isValidateCombineTarget only passes when the ghost is not on a fitting cell.
                TryPlaceTower(pointerInfo);       //融合塔
                EndlessRandomTower.instance.UpdateDescDisplay();
            }
            //是否可放置在自由攻击区
            else if (isFreeAttackGrid(pointerInfo) && !bPlaceSkill)
            {
                // A move to a free cell places a new tower at no cost through PlaceGhost, and only
                // on success is the hidden original sold; a false result, such as a missed
                // placement ray, restores it.
                bool isSucc = TryPlaceTower(pointerInfo, false, true);
                if (!isSucc)
                {
                    CancelPlaceTower(pointerInfo);
                    Debug.Log("这里需要返回原位");
                }
                else
                {
                    if (towerToMove != null)
                    {
                        delTower(towerToMove);
                        towerToMove.showTower(true);
                        towerToMove.Sell();
                        towerToMove = null;
                    }
                }

            }
            //塔置入，可置换
            else if (EndlessLevelManager.instanceExists && IsSubstitute(pointerInfo))
            {
                CheckCanChangePos(pointerInfo);
            }
            else
            {
                //放置天选塔

                if (bPlaceSkill)   //特殊塔
                {
                    // A skill tower is used up by a successful drop: the ghost is cancelled and
                    // the original sold; a miss restores it.
                    bool bIsSucc = SkillPlayEndDrag(pointerInfo);
                    if (bIsSucc == true)
                    {
                        CancelGhostPlacement();
                        if (towerToMove != null) //特殊塔一定是new Tower
                        {
                            delTower(towerToMove);
                            towerToMove.showTower(true);
                            towerToMove.Sell();
                            towerToMove = null;
                        }
                    }
                    else
                    {
                        CancelPlaceTower(pointerInfo);

                    }
                }
                else
                {
                    CancelPlaceTower(pointerInfo);

                }
            }
        }

        private bool CheckCanChangePos(PointerInfo pointerInfo)
        {
            UIPointer wrappedPointer = WrapPointer(pointerInfo);
            Tower tower = PickTowerInGrid(wrappedPointer);
            if (tower == null)
                return false;
            // Both towers must share attack mode; otherwise nothing changes and false is returned.
            if (tower.bInAttackMode == towerToMove.bInAttackMode)
            {
                IntVector2 oldGridIdx = new IntVector2(towerToMove.gridPosition.x, towerToMove.gridPosition.y);
                IntVector2 newGridIdx = new IntVector2(tower.gridPosition.x, tower.gridPosition.y);

                //如果m_CurrentArea 为空，则重置回原地
                if (m_CurrentArea == null)
                {
                    CancelGhostPlacement();
                    towerToMove.showTower(true);
                    return false;
                }
                Tower t1 = null;
                Tower t2 = null;


                // Example: dragging level-1 tower A at (0,2) onto level-3 tower B at (4,3) builds
                // a level-3 B at (0,2) and a level-1 A at (4,3). PlaceTowerForce receives level +
                // 1 and sets level - 1, so each level is kept.
                t1 = PlaceTowerForce(EndlessRandomTower.instance.getTowerByName(tower.towerName), oldGridIdx, tower.currentLevel + 1, false);
                // The tower at the target cell is built from the ghost's controller, the library
                // copy of the dragged tower.
                t2 = PlaceTowerForce(m_CurrentTower.controller, newGridIdx, towerToMove.currentLevel + 1, false);
                if (towerToMove != null)
                {
                    delTower(towerToMove);
                    towerToMove.showTower(true);
                    towerToMove.Sell();
                    towerToMove = null;
                }

                delTower(tower);
                tower.showTower(true);
                tower.Sell();
                tower = null;
                CancelGhostPlacement();
                // Occupy runs after both originals are sold and the ghost is cancelled, marking
                // the two cells for t1 and t2.
                t1.placementArea.Occupy(t1.gridPosition, t1.dimensions);
                t2.placementArea.Occupy(t2.gridPosition, t2.dimensions);
                t1.CheckCtrl();
                t2.CheckCtrl();
                return true;
            }

            return false;
        }

        /// <summary>
        /// A temporary ghost is built only to get its controller, which is instantiated at pos
        /// before the ghost is destroyed. level is one-based here: passing 1 sets level 0. addTower
        /// then tracks the tower and sets attack mode from pos.y.
        /// </summary>
        public Tower PlaceTowerForce(Tower newTower, IntVector2 pos, int level, bool playEffect = true)
        {
            TowerPlacementGhost newTowerGhost = Instantiate(newTower.towerGhostPrefab);
            newTowerGhost.Initialize(newTower);

            Tower placedTower = Instantiate(newTowerGhost.controller);
            placedTower.PlayWaveLineFlash = playEffect;
            placedTower.Initialize(m_CurrentArea, pos);
            placedTower.SetLevel(level - 1);

            if (playEffect)
                PlayUpgradeEffect(placedTower);

            addTower(placedTower);

            Destroy(newTowerGhost.gameObject);
            return placedTower;
        }
        //放下特殊塔
        protected bool SkillPlayEndDrag(PointerInfo pointer)
        {
            //解决了使用火塔和炸弹塔时由点击位置和释放位置距离稍远导致的问题
            PointerInfo offsetPointer = new PointerActionInfo();
            // Copies the pointer rather than changing it, then shifts the copy by selTowerOffset
            // so the skill lands where the ghost was drawn.
            offsetPointer.currentPosition = pointer.currentPosition;
            offsetPointer.previousPosition = pointer.previousPosition;
            offsetPointer.delta = pointer.delta;
            offsetPointer.startedOverUI = pointer.startedOverUI;

            offsetPointer.currentPosition.x += selTowerOffset.x;
            offsetPointer.currentPosition.y += selTowerOffset.y;

            UIPointer wrappedPointer = new UIPointer()
            {
                overUI = false,
                pointer = offsetPointer,
                overWaveLine = false,
                ray = m_Camera.ScreenPointToRay(offsetPointer.currentPosition)
            };

            // Skill strength comes from the dragged original, so towerToMove must be set for a
            // skill drop.
            int attriId = towerToMove.attributeId;
            int lvl = towerToMove.currentLevel;

            if (m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Fire)         //火系技能塔
            {
                WavelineAreaRaycast(ref wrappedPointer);

                // Fire skills must be released over a wave line that carries WaveLineSelEffect;
                // that line is attacked and the skill-use counter raised.
                if (wrappedPointer.overWaveLine)
                {
                    WaveLineSelEffect lineEffect = wrappedPointer.wavelineHit.Value.collider.GetComponent<WaveLineSelEffect>();
                    if (lineEffect)
                    {
                        //释放技能特效
                        EndlessWaveLineManager.instance.PlayWaveLineEffect(lineEffect.waveLineId);
                        AgentInsManager.instance.ExecWavelineAttack(lineEffect.waveLineId, attriId, lvl);
                        GameConfig.EndlessPortUseSkillTowerCount++;
                        return true;
                    }
                }

            }
            if (m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Bomb)            //炸弹塔
            {
                // Bomb skills hit the point where the ray meets the battle area, reusing
                // wavelineHit and overWaveLine for that hit.
                BattleAreaRaycast(ref wrappedPointer);
                if (wrappedPointer.overWaveLine)
                {
                    //释放技能特效
                    EndlessWaveLineManager.instance.PlayBattleAreaBombEffect(wrappedPointer.wavelineHit.Value.point);
                    AgentInsManager.instance.ExecBombAttack(wrappedPointer.wavelineHit.Value.point, attriId, lvl);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the original again and ends in Normal. A CopyCat original tries to become the
        /// tower it was dropped on; any other original becomes the selection again.
        /// </summary>
        protected void CancelPlaceTower(PointerInfo pointerInfo)
        {
            CancelGhostPlacement();
            if (towerToMove)
            {
                towerToMove.showTower(true);
                towerToMove.CheckCtrl();
                if (towerToMove.towerFeature == EFeatureTower.CopyCat)
                {
                    CopyTargetTower(pointerInfo);
                }
                else
                {
                    currentSelectedTower = towerToMove;
                }
                towerToMove = null;
            }
            SetState(State.Normal);
        }

        //复制塔，实现融合功能
        protected void CopyTargetTower(PointerInfo pointerInfo)
        {
            // The target kind is looked up by name in EndlessRandomTower; with no tower under the
            // pointer targetTower stays null and the CopyCat stays where it was.
            string targetTowerName = getTargetTowerName(pointerInfo);
            Tower targetTower = null;
            if (targetTowerName.Length > 0)
            {
                targetTower = EndlessRandomTower.instance.getTowerByName(targetTowerName);
            }

            currentSelectedTower = towerToMove;
            if (targetTower)
            {
                int oldLvl = currentSelectedTower.currentLevel;
                int oldGridIdx_X = currentSelectedTower.gridPosition.x;
                int oldGridIdx_Y = currentSelectedTower.gridPosition.y;
                // The CopyCat's cell is read before selling; RandomPlaceTower with a given cell
                // charges nothing and places the target's kind there at level 0.
                currentSelectedTower.Sell();
                //否则火塔 树塔 升级里引起死循环.
                delTower(currentSelectedTower);
                RandomPlaceTower(targetTower, oldGridIdx_X, oldGridIdx_Y, 0);//直接随机

            }


        }

        
        /// <summary>
        /// force lets a placement go ahead over UI and also skips the UI check in
        /// PlacementAreaRaycast; zeroCost makes the purchase free.
        /// </summary>
        public bool TryPlaceTower(PointerInfo pointerInfo,bool force=false,bool zeroCost=false)
        {
            UIPointer wrappedPointer = WrapPointer(pointerInfo);
            //在UI上，直接返回
            if (wrappedPointer.overUI && !force)
            {
                Debug.Log("在UI上了，直接返回");
                return false;
            }
            return BuyTower(wrappedPointer,force,zeroCost);
        }

        //选择地图中的一个 Tower
        protected Tower PickTowerInGrid(UIPointer pointer)
        {
            RaycastHit towerHit;
            // A hit is ignored while the pointer is over UI, and a collider without a Tower yields
            // null.
            if (Physics.Raycast(pointer.ray, out towerHit, float.MaxValue, towerSelectionLayer) && !pointer.overUI)
            {
                return towerHit.collider.GetComponent<Tower>();
            }
            return null;
        }

        //移动 ghost
        public void TryMoveGhost(PointerInfo pointerInfo,bool hideWhenInvalid=true)
        {
            // With hideWhenInvalid false the ghost keeps following over UI and off the grid,
            // resting on ghostWorldPlacementMask surfaces.
            if (m_CurrentTower == null)
                return;
            UIPointer wrappedPointer = WrapPointer(pointerInfo);
            //在UI上且hideWhenInvalid为true时隐藏ghost
            if (wrappedPointer.overUI&&hideWhenInvalid)
            {
                m_CurrentTower.Hide();
                return;
            }

            MoveGhost(wrappedPointer, hideWhenInvalid);
        }

        /// <summary>
        /// Selecting also starts dragging the tower, so after this call the state is
        /// BuildingWithDrag and the tower is hidden.
        /// </summary>
        public void SelectTower(Tower tower)
        {
            if (state != State.Normal)
            {
                throw new InvalidOperationException("Trying to select whilst not in a normal state");
            }

            // deselect any existing tower...
            DeselectTower();
            currentSelectedTower = tower;
            if (currentSelectedTower != null)
            {
                currentSelectedTower.removed += OnTowerDied;
            }

            startDragTower(tower);
        }

        //出售相同的塔
        public bool deleteSameLvlTower(Tower tower)
        {
            // Sells a twin of tower by pointing the selection at it for SellSelectedTower and then
            // restoring the old reference. SellSelectedTower ends with DeselectTower, which raises
            // selectionChanged(null) before the restore.
            Tower sameTower = findSameLvlTower(tower);
            if (sameTower == null)
                return false;

            //记录原选择塔
            Tower oldSelTower = currentSelectedTower;

            currentSelectedTower = sameTower;
            SellSelectedTower();
            currentSelectedTower = oldSelTower; //出售完成后回归原状态
            return true;
        }

        //塔升级
        public void UpgradeSelectedTower()
        {
            if (state != State.Normal)
            {
                throw new InvalidOperationException("Trying to upgrade whilst not in Normal state");
            }

            if (currentSelectedTower == null)
            {
                throw new InvalidOperationException("Selected Tower is null");
            }

            if (currentSelectedTower.isAtMaxLevel)    //最高级返回
            {
                return;
            }

            // TryPurchase both checks and spends; the upgrade happens only when it succeeds, but
            // deselection happens either way.
            int cost = currentSelectedTower.GetCostForNextLevel();
            if (EndlessLevelManager.instance.Currency.TryPurchase(cost))
                currentSelectedTower.UpgradeTower();

            DeselectTower();
        }

        protected bool randomUpgradeTower()
        {
            if (state != State.Normal)
            {
                throw new InvalidOperationException("Trying to upgrade whilst not in Normal state");
            }

            if (currentSelectedTower == null)
            {
                throw new InvalidOperationException("Selected Tower is null");
            }

            if (currentSelectedTower.isAtMaxLevel)    //最高级返回
            {
                return false;
            }
            // A plain tower with CreateRandomTower on passes an empty name instead of its own;
            // feature towers pass their own name.
            string towerNameToKeep = currentSelectedTower.towerName;    //添加自定义组塔保留塔
            if (currentSelectedTower.towerFeature == EFeatureTower.NULL
                && GameConfig.CreateRandomTower)
                towerNameToKeep = "";

            // The merge result is one level up: a level-2 pair yields a level-3 tower at the
            // selected tower's cell. The selected tower is sold and untracked before randomTower
            // runs; the other tower of the pair is not touched here.
            int destLvl = currentSelectedTower.currentLevel + 1;
            int oldGridIdx_X = currentSelectedTower.gridPosition.x;
            int oldGridIdx_Y = currentSelectedTower.gridPosition.y;
            currentSelectedTower.Sell();
            delTower(currentSelectedTower);
            EndlessRandomTower.instance.randomTower(oldGridIdx_X, oldGridIdx_Y, destLvl, towerNameToKeep);

            DeselectTower();
            return true;
        }

        //出售塔
        public void SellSelectedTower()
        {
            if (state != State.Normal)
            {
                throw new InvalidOperationException("Trying to sell tower whilst not in Normal state");
            }

            if (currentSelectedTower == null)
            {
                throw new InvalidOperationException("Selected Tower is null");
            }

            // With no level manager, or a sell value of 0 or less, the tower is neither refunded
            // nor sold, only deselected.
            int sellCost = currentSelectedTower.GetSellLevel();
            if (EndlessLevelManager.instanceExists && sellCost > 0)
            {
                EndlessLevelManager.instance.Currency.AddCurrency(sellCost);
                currentSelectedTower.Sell();

                //删除出售塔相关数据
                delTower(currentSelectedTower);
            }

            DeselectTower();
        }

        //购买塔按钮触发
        public void BuyTower()
        {
            // Button path: the ghost must exist and fit; money is spent only then, and PlaceTower
            // builds at level 0.
            if (!isBuilding)
            {
                throw new InvalidOperationException("Trying to buy towers when not in Build Mode");
            }

            if (m_CurrentTower == null || (!IsGhostAtValidPosition()))
                return;

            //获取购买价格
            int buyCost = m_CurrentTower.controller.purchaseCost;
            if (EndlessLevelManager.instance.Currency.TryPurchase(buyCost))
            {
                PlaceTower();
            }
        }

        //购买并放置塔
        public bool BuyTower(UIPointer pointer, bool force = false,bool zeroCost =false)
        {
            //force 是否强制购买
            //zeroCost 是否0金币购买

            if (!isBuilding)
            {
                return false;
            }

            // Off a fitting cell, a drop on a matching tower (same name, level equal to
            // dragTowerLevel) merges them, a drop on any other tower does nothing, and a drop on
            // empty ground places through PlaceGhost if the grid is hit. This branch charges
            // nothing and returns true unless the grid ray missed.
            if (m_CurrentTower == null || (!IsGhostAtValidPosition()))
            {
                Tower tower = PickTowerInGrid(pointer);
                if (tower != null)
                {
                    Tower ghostTower = m_CurrentTower.controller;
                    int curGhostLvl = dragTowerLevel;   //将要融合塔的等级
                    if (tower.currentLevel == curGhostLvl
                        && tower.towerName == ghostTower.towerName)
                    {
                        CancelGhostPlacement();
                        currentSelectedTower = tower;
                        SetState(State.Normal);
                        // randomUpgradeTower needs Normal state, which is set just above.
                        randomUpgradeTower();   //塔融合
                    }
                }
                else
                {
                    PlacementAreaRaycast(ref pointer, false);

                    if (pointer.raycast == null || pointer.raycast.Value.collider == null)
                    {
                        CancelGhostPlacement();
                        return false;
                    }

                    PlaceGhost(pointer);
                }
                return true;
            }

            // On a fitting cell the grid is raycast again (force skips the UI check), purchaseCost
            // or 0 is charged, and PlaceGhost runs only when paid; the method returns true whether
            // or not the purchase went through.
            PlacementAreaRaycast(ref pointer,force);

            if (pointer.raycast == null || pointer.raycast.Value.collider == null)
            {
                CancelGhostPlacement();
                return false;
            }

            int buyCost = m_CurrentTower.controller.purchaseCost;
            if (zeroCost)
                buyCost = 0;

            if (EndlessLevelManager.instance.Currency.TryPurchase(buyCost))
            {
                PlaceGhost(pointer);
            }
            return true;

        }

        //播放塔升级特效
        public void PlayUpgradeEffect(Tower newTower)
        {
            newTower.currentTowerLevel.PlayUpGradeEffect();
        }

        /// <summary>
        /// Unsubscribes OnTowerDied before clearing, so a later removal of the old tower no longer
        /// triggers a deselect.
        /// </summary>
        public void DeselectTower()
        {
            if (currentSelectedTower != null)
            {
                currentSelectedTower.removed -= OnTowerDied;
            }

            currentSelectedTower = null;
            if (selectionChanged != null)
            {
                selectionChanged(null);
            }
        }

        //是否有签到的站位位置
        public bool IsGhostAtValidPosition(bool opponent = false)
        {
            // Valid means the area reports Fits for the ghost's dimensions at m_GridPosition;
            // after an off-grid move m_CurrentArea is null, so the result is false.
            if (m_CurrentTower == null || m_CurrentArea == null)
            {
                return false;
            }
            return (m_CurrentArea.Fits(m_GridPosition, m_CurrentTower.controller.dimensions) == TowerFitStatus.Fits);
        }

        /// <summary>
        /// Checks affordability only; fit is checked separately by IsGhostAtValidPosition.
        /// </summary>
        public bool IsValidPurchase()
        {
            if (!isBuilding)
            {
                throw new InvalidOperationException("Trying to check ghost position when not in a build mode");
            }

            if (m_CurrentTower == null || m_CurrentArea == null)
            {
                return false;
            }

            return EndlessLevelManager.instance.Currency.CanAfford(m_CurrentTower.controller.purchaseCost);
        }

        //种塔放下
        public void PlaceTower(int lvl=0,bool isUpgrade=false, bool opponent = false, bool isFirstAppear = false)
        {
            // Builds the ghost's tower at m_GridPosition and tracks it.
            if (!isBuilding)
            {
                throw new InvalidOperationException("Trying to place tower when not in a Build Mode");
            }

            //如果极端制定了放置塔的等级，则强制放置
            if(lvl<=0 && !IsGhostAtValidPosition(opponent) )
            {
                // A positive lvl skips the fit check, which lets RandomPlaceTower place at a cell
                // it set itself.
                throw new InvalidOperationException("Trying to place tower on an invalid area");
            }

            // A null area returns quietly, leaving the ghost and the build state as they were.
            if (m_CurrentArea == null)
            {
                return;
            }

            Tower newTower = Instantiate(m_CurrentTower.controller);
            newTower.opponentSide = opponent;
            newTower.Initialize(m_CurrentArea, m_GridPosition, lvl);

            addTower(newTower);

            // The ghost is cancelled before the effects play, so the state is already Normal on
            // return.
            CancelGhostPlacement();

            //特殊塔
            if (isFirstAppear)
            {
                PlayFirstAppearEffect(newTower.towerName, newTower.transform.position);    //特效
            }
            else
            {
                // Ordinary placements get the generic appear effect; upgrades get the tower
                // level's own effect.
                if (!isUpgrade)
                    PlayAppearEffect(newTower.transform.position);      //塔出现特效
                else
                    PlayUpgradeEffect(newTower);
            }
            // Feature timers start only for level-0 placements, so a GrowUp tower placed at a
            // higher level gets no grow timer.
            if (lvl == 0)
            {
                ProcessFeatureTower(newTower);
            }
        }

        public void PlayFirstAppearEffect(string towerName, Vector3 worldPos)
        {
            // Picks a pair of appear prefabs by name prefix for GrowUpTower, BlinkTower and
            // CopyCatTower names; a name matching none plays nothing.
            if (towerName.StartsWith("GrowUpTower"))
            {
                PlayAppearEffect(worldPos, fireAppearEffect1);
                PlayAppearEffect(worldPos, fireAppearEffect2);
                return;
            }

            if (towerName.StartsWith("BlinkTower"))
            {
                PlayAppearEffect(worldPos, woodAppearEffect1);
                PlayAppearEffect(worldPos, woodAppearEffect2);
                return;
            }

            if (towerName.StartsWith("CopyCatTower"))
            {
                PlayAppearEffect(worldPos, waterAppearEffect1);
                PlayAppearEffect(worldPos, waterAppearEffect2);
                return;
            }
        }

        void PlayAppearEffect(Vector3 worldPos, GameObject prefab)
        {
            // The effect is raised 5 units above the given point, its ParticleSystem is taken from
            // the root or else the first child, and the object is destroyed after the system's
            // main duration. The guide and upgrade helpers below follow the same steps with their
            // own prefab.
            GameObject appearEffect = Instantiate(prefab);
            appearEffect.transform.position = worldPos;
            Vector3 pos = appearEffect.transform.position;
            pos.y = pos.y + 5f;
            appearEffect.transform.position = pos;
            ParticleSystem ps = appearEffect.GetComponent<ParticleSystem>();
            //火塔的ParticleSystem在子节点上
            if (ps == null)
                ps = appearEffect.transform.GetChild(0).GetComponent<ParticleSystem>();

            ps.Play();
            Destroy(appearEffect, ps.main.duration);
        }

        public void PlayAppearEffectGuide(Vector3 worldPos)
        {
            GameObject appearEffect = Instantiate(TowerAppearEffectPrefabGuide);
            appearEffect.transform.position = worldPos;
            Vector3 pos = appearEffect.transform.position;
            pos.y = pos.y + 5f;
            appearEffect.transform.position = pos;
            ParticleSystem ps = appearEffect.GetComponent<ParticleSystem>();
            //火塔的ParticleSystem在子节点上
            if (ps == null)
                ps = appearEffect.transform.GetChild(0).GetComponent<ParticleSystem>();

            ps.Play();
            Destroy(appearEffect, ps.main.duration);
        }

        public void PlayAppearEffect(Vector3 worldPos)
        {
            GameObject appearEffect = Instantiate(TowerAppearEffectPrefab);
            appearEffect.transform.position = worldPos;
            Vector3 pos = appearEffect.transform.position;
            pos.y = pos.y + 5f;
            appearEffect.transform.position = pos;
            ParticleSystem ps = appearEffect.GetComponent<ParticleSystem>();
            //火塔的ParticleSystem在子节点上
            if (ps == null)
                ps = appearEffect.transform.GetChild(0).GetComponent<ParticleSystem>();

            ps.Play();
            Destroy(appearEffect, ps.main.duration);
        }
        //引导用的两个特效
        public void GuidePlayUpgradeEffect(Vector3 position)
        {
            GameObject upgradeEffectGo = Instantiate(TowerUpgradeEffectPrefabGuide);
            upgradeEffectGo.transform.position = position;
            Vector3 pos = upgradeEffectGo.transform.position;
            pos.y = pos.y + 5f;
            upgradeEffectGo.transform.position = pos;
            ParticleSystem ps = upgradeEffectGo.GetComponent<ParticleSystem>();
            //火塔的ParticleSystem在子节点上
            if (ps == null)
                ps = upgradeEffectGo.transform.GetChild(0).GetComponent<ParticleSystem>();

            ps.Play();
            Destroy(upgradeEffectGo, ps.main.duration);
        }


        //特殊塔功能定制逻辑
        protected void ProcessFeatureTower(Tower ctower)
        {
            // GrowUp towers get a 10 s Timer ticked by Update; when it fires, growUpTower replaces
            // the tower. The timer ID is stored against the tower so delTower can drop the timer
            // if the tower leaves first.
            if (ctower.towerFeature == EFeatureTower.GrowUp)
            {
                Timer growTimer = new Timer(10, () =>
                {
                    growUpTower(ctower);
                });
                listTowerTimer.Add(growTimer);
                towerTimeDic.Add(growTimer.timerID, ctower);
            }
        }


        //购买成功
        protected void OnSuccessBuyTower()
        {
            // Tells TowerPrice about the buy, refreshes the price label (finding cashText under
            // the button on first use), and greys the button when the new price exceeds the
            // player's money. Example: a new price of 120 with 100 money disables it.
            TowerPrice tp = TowerPrice.instance;
            if (tp)
            {
                tp.onTowerBuySuccess(false);
                if (!towerPriceText)
                {
                    towerPriceText = randomTowerBtn.transform.Find("cashText").GetComponent<TextMeshProUGUI>();
                    if (towerPriceText)
                        towerPriceText.text = tp.currentTowerPrice.ToString();
                }
                else
                    towerPriceText.text = tp.currentTowerPrice.ToString();
                if (tp.currentTowerPrice > EndlessLevelManager.instance.Currency.currentCurrency)
                    disableRandomTowerBtn();
            }
        }

        //禁用按钮
        protected void disableRandomTowerBtn()
        {
            // Switches the button's click through EndlessRandomTower and greys the label;
            // tdBuyDisable lets OnCurrencyChanged retry enabling.
            randomTowerBtn.GetComponent<EndlessRandomTower>().ChangeBtnClick();
            if (towerPriceText)
                towerPriceText.color = new Color(0.5f, 0.5f, 0.5f);
            tdBuyDisable = true;
        }
        //启动按钮
        protected void enableRandomTowerBtn()
        {
            // Refuses while the price exceeds the money or the tower cap is reached, so callers
            // can invoke it on any money or count change and it only enables when both limits
            // allow.
            if (TowerPrice.instance.currentTowerPrice > EndlessLevelManager.instance.Currency.currentCurrency)
                return;
            if (m_listTower.Count >= MAX_TOWERNUM)
                return;
            if (towerPriceText)
                towerPriceText.color = new Color(1, 1, 1);
            if (randomTowerBtn)
                randomTowerBtn.GetComponent<EndlessRandomTower>().ChangeBtnClickNormal();
            tdBuyDisable = false;
        }

        public void generateBloodText(Vector3 wpos,float val,bool crit=false,bool doubleHit=false,bool poison=false)
        {
            // Values whose floor is 0 are skipped: 0.7 is dropped, while 1.2 shows as -1. Example:
            // crit and doubleHit with 123.9 produce the text Dble!Crt!-123, since the value is
            // cast to long.
            if (Mathf.FloorToInt(val) == 0)
                return;
            Vector3 screenPos = m_Camera.WorldToScreenPoint(wpos);

            TextMoveDoTween tmd;
            // Crit takes precedence over poison when picking the pooled prefab; poison adds no
            // text prefix.
            if (crit)
                tmd = Poolable.TryGetPoolable<TextMoveDoTween>(bloodCrit.gameObject);
            else if (poison)
               tmd = Poolable.TryGetPoolable<TextMoveDoTween>(bloodPoison.gameObject);
            else
                tmd = Poolable.TryGetPoolable<TextMoveDoTween>(bloodText.gameObject);
            // The pooled text is reparented under the MainUI object, keeping its world position,
            // before moveBloodText places it at the screen point.
            if (tmd)
            {
                //设置canvas为父节点
                tmd.GetComponent<Transform>().SetParent(GameObject.Find("MainUI").GetComponent<Transform>(), true);

                string txt = "";
                if (doubleHit)
                    txt += "Dble!";
                if (crit)
                    txt += "Crt!";
                txt += "-";
                txt += ((long)val).ToString();
                tmd.moveBloodText(screenPos.x, screenPos.y, txt, crit);
            }
        }


        /// <summary>
        /// Caches the grid tagged PlaceTower as both m_CurrentArea and dragTowerPlacement, and
        /// registers AllHeartLose with EventCenter.
        /// </summary>
        void Start()
        {
            GameObject placeAreaGo = GameObject.FindGameObjectWithTag("PlaceTower");
            if (placeAreaGo != null)
            {
                m_CurrentArea = placeAreaGo.GetComponent<IPlacementArea>();
                dragTowerPlacement = placeAreaGo.GetComponent<IPlacementArea>() as TowerPlacementGridEndless;
            }
            placeAreaGo = GameObject.FindGameObjectWithTag("PlaceTowerOpponent");
            EventCenter.Ins.Add(EventCenter.EventType.ALL_HEART_LOSE, AllHeartLose);
        }

        //替换塔 维持等级
        public void DisplaceTower(Tower newTower, Tower oldTower, int lvl = 0)
        {
            // Used by growUpTower: the old tower is sold first, then newTower is built at its cell
            // and side one level higher, capped at 4. Example: level 2 becomes 3; level 4 stays 4.
            int oldGridIdx_x = oldTower.gridPosition.x;
            int oldGridIdx_y = oldTower.gridPosition.y;
            bool opponent = oldTower.opponentSide;

            int newLevel = oldTower.currentLevel + 1;   //现有等级
            if (newLevel > 4)
                newLevel = 4;

            delTower(oldTower);
            oldTower.showTower(true);
            oldTower.Sell();
            // With m_CurrentArea null the old tower is already gone and nothing replaces it.
            if (m_CurrentArea == null)
            {
                return;
            }

            //给指定位置放置防御塔
            IntVector2 pos;
            pos.x = oldGridIdx_x;
            pos.y = oldGridIdx_y;

            Tower displaceTower = Instantiate(newTower);
            displaceTower.opponentSide = opponent;
            displaceTower.Initialize(m_CurrentArea, pos, newLevel);
            
            addTower(displaceTower);
        }


        //在母塔位置，随机一个等级随机一个塔.返回是否放置成功
        public bool RandomPlaceTower(Tower tow,int posx=-1,int posy=-1,int lvl=0,int forceCost=-1,bool isUpgrade=false,bool isFirstAppear=false)
        {
            // Restores m_CurrentArea from the PlaceTower tag when an off-grid move cleared it;
            // returns false if no such area is found.
            if (m_CurrentArea == null)
            {
                GameObject placeAreaGo = GameObject.FindGameObjectWithTag("PlaceTower");
                if (placeAreaGo == null)
                    return false;
                m_CurrentArea = placeAreaGo.GetComponent<IPlacementArea>();
                if (m_CurrentArea == null)
                    return false;
            }

            //是否传入等级参数
            bool cellGiven = false;

            //如果没有传入塔位参数
            if (posx < 0 && posy < 0)
            {
                // With no cell given, the area is asked for a free 1x1 cell; both coordinates
                // negative ends the call with false.
                IntVector2 allocFreePos = m_CurrentArea.getFreePos(1, 1);
                if (allocFreePos.x < 0 && allocFreePos.y < 0)
                {
                    return false;
                }
                m_GridPosition.x = allocFreePos.x;
                m_GridPosition.y = allocFreePos.y;
            }
            else
            {
                m_GridPosition.x = posx;
                m_GridPosition.y = posy;
                cellGiven = true;
            }

            if (tow.towerGhostPrefab == null)
            {
                return false;
            }
            
            //根据传入参数.设置购买价格.
            //传入参数-1代表使用默认(随机)价格.
            int forceBuyCost = TowerPrice.instance.currentTowerPrice;
            if (cellGiven)
                forceBuyCost = 0;
            if (forceCost != -1)
                forceBuyCost = forceCost;

            // Money is taken before the ghost exists; a failed purchase returns false with nothing
            // built.
            bool bPurchase = EndlessLevelManager.instance.Currency.TryPurchase(forceBuyCost);
            if (bPurchase == false)
                return false;
            EndlessRandomTower.instance.UpdateDescDisplay();

            SetUpGhostTower(tow);

            m_CurrentTower.Show();

            if (bPurchase)
            {
                // With a given cell the dragged original, if any, is sold; without one the bottom
                // price display is updated.
                GameConfig.EndlessBuyTowerCount++;

                //将拖动的原塔去除
                if (cellGiven)
                {
                    if (towerToMove != null)
                    {
                        delTower(towerToMove);
                        towerToMove.showTower(true);
                        towerToMove.Sell();
                        towerToMove = null;
                    }
                }
                else
                {
                    OnSuccessBuyTower();    //底部购买显示
                }

                // Enters Building directly, bypassing SetToBuildMode's Normal check, so PlaceTower
                // accepts the call; PlaceTower's CancelGhostPlacement then returns to Normal.
                SetState(State.Building);
                PlaceTower(lvl, isUpgrade,false, isFirstAppear);
            }

            return true;
        } 

        //指针是否在ghost塔上
        public bool IsPointerOverGhost(PointerInfo pointerInfo)
        {
            // Tests only the ghost's own collider against the raw pointer ray, and only in
            // Building, not BuildingWithDrag.
            if (state != State.Building)
            {
                throw new InvalidOperationException("Trying to tap on ghost tower when not in Build Mode");
            }

            UIPointer wrappedPointer = WrapPointer(pointerInfo);
            RaycastHit ghostHit;
            return m_CurrentTower.ghostCollider.Raycast(wrappedPointer.ray, out ghostHit, float.MaxValue);
        }

        //点击选塔
        public void TrySelectTower(PointerInfo info)
        {
            // Unlike PickTowerInGrid, UI overlap is not checked here.
            if (state != State.Normal)
                return;

            UIPointer wrappedPointer = WrapPointer(info);
            RaycastHit towerHit;
            if (!Physics.Raycast(wrappedPointer.ray, out towerHit, float.MaxValue, towerSelectionLayer))
                return;

            Tower tower = towerHit.collider.GetComponent<Tower>();
            if (tower == null)
                return;
            SelectTower(tower);
            // Runs after SelectTower has started the drag; the offset applies from the first ghost
            // move onward.
            CalSelTowerScreenOffset(info, tower);
        }

        //计算选中塔与点击位置的屏幕偏移
        protected void CalSelTowerScreenOffset(PointerInfo info, Tower tower)
        {
            // Example: tower at screen (500, 300) and touch at (480, 320) give (20, -20); adding
            // that to later pointer positions keeps the grabbed point of the ghost under the
            // pointer.
            Vector3 towerScreenPos = m_Camera.WorldToScreenPoint(tower.transform.position);
            selTowerOffset.x = towerScreenPos.x - info.currentPosition.x;
            selTowerOffset.y = towerScreenPos.y - info.currentPosition.y;
        }

        public Vector3 GetGhostPosition()
        {
            // Throws outside the build states or without a ghost.
            if (!isBuilding)
            {
                throw new InvalidOperationException("Trying to get ghost position when not in a Build Mode");
            }

            if (m_CurrentTower == null)
            {
                throw new InvalidOperationException("Trying to get ghost position for an object that does not exist");
            }

            return m_CurrentTower.transform.position;
        }

        //把ghost移动到屏幕中心
        public void MoveGhostToCenter()
        {
            if (state != State.Building)
            {
                throw new InvalidOperationException("Trying to move ghost when not in Build Mode");
            }

            // Sphere cast from the screen centre onto the placement area; on a miss the ghost is
            // rested on the world without being hidden.
            Ray centerRay = m_Camera.ScreenPointToRay(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
            RaycastHit placementHit;
            if (Physics.SphereCast(centerRay, sphereCastRadius, out placementHit, float.MaxValue, placementAreaMask))
            {
                MoveGhostWithRaycastHit(placementHit);
                return;
            }
            MoveGhostOntoWorld(centerRay, false);
        }

        protected virtual void OnEnable()
        {
            // Keeps ghost validity and the buy button in step with money while enabled; no
            // subscription is made when no level manager exists at enable time.
            if (EndlessLevelManager.instanceExists)
            {
                EndlessLevelManager.instance.Currency.currencyChanged += OnCurrencyChanged;
            }
        }

        protected virtual void OnDisable()
        {
            if (EndlessLevelManager.instanceExists)
            {
                EndlessLevelManager.instance.Currency.currencyChanged -= OnCurrencyChanged;
            }
        }

        protected override void  Awake()
        {
            // randomTowerBtn, m_Camera and TowerDestroyArr are set here, before Start finds the
            // grid; a missing button path or camera name leaves null and the GetComponent call
            // throws.
            base.Awake();
            randomTowerBtn = transform.Find("BottomCanvas/Panel/TowerBuyBtn").GetComponent<Button>();
            state = State.Normal;
            m_Camera = GameObject.Find("SceneCamera3D").GetComponent<Camera>();

            TowerDestroyArr = new bool[TotalWaveLines, AttackRowNumbers];
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Time scale is reset when this object goes, so a pause does not outlive it.
            Time.timeScale = 1f;
        }


        //有塔升级时响应
        protected void towerUpgradeInBattle(TowerLevelUp tlu)
        {
            //仅对此类型塔有时效。
            foreach (Tower to in m_listTower)
            {
                // Applies a level-up message to every tracked tower whose name matches.
                if (tlu.towerName == to.towerName)
                    to.upGradeInSceneTL();
            }
        }

        protected UIPointer WrapPointer(PointerInfo pointerInfo)
        {
            // overWaveLine starts false and raycast empty; the Raycast helpers fill them in.
            return new UIPointer
            {
                overUI = IsOverUI(pointerInfo),
                pointer = pointerInfo,
                overWaveLine = false,
                ray = m_Camera.ScreenPointToRay(pointerInfo.currentPosition)
            };
        }

        //指针是否在UI上
        protected bool IsOverUI(PointerInfo pointerInfo)
        {
            EventSystem eventSystem = EventSystem.current;
            MouseCursorInfo cursorInfo = pointerInfo as MouseCursorInfo;
            MouseButtonInfo buttonInfo = pointerInfo as MouseButtonInfo;
            TouchInfo touchInfo = pointerInfo as TouchInfo;

            // Maps to EventSystem pointer IDs: mouse cursor -1, mouse button b as -b - 1 (button 0
            // gives -1, button 1 gives -2), touches their own ID; any other pointer type throws.
            int pointerId;
            if (cursorInfo != null)
                pointerId = -1;
            else if (buttonInfo != null)
                pointerId = -buttonInfo.mouseButtonId - 1;
            else if (touchInfo != null)
                pointerId = touchInfo.touchId;
            else
                throw new ArgumentException("Passed pointerInfo is not a TouchInfo or MouseCursorInfo", "pointerInfo");

            return eventSystem.IsPointerOverGameObject(pointerId);
        }

        //移动ghost，带上选塔时的屏幕偏移
        protected void MoveGhost(UIPointer pointer, bool hideWhenInvalid = true)
        {
            // The offset copy is marked not over UI, so the placement ray is cast even if the raw
            // pointer is over UI; TryMoveGhost screens UI beforehand when asked to.
            PointerInfo offsetPointer = new PointerActionInfo();
            offsetPointer.currentPosition = pointer.pointer.currentPosition;
            offsetPointer.previousPosition = pointer.pointer.previousPosition;
            offsetPointer.delta = pointer.pointer.delta;
            offsetPointer.startedOverUI = pointer.pointer.startedOverUI;

            offsetPointer.currentPosition.x += selTowerOffset.x;
            offsetPointer.currentPosition.y += selTowerOffset.y;

            UIPointer offsetUIPointer = new UIPointer()
            {
                overUI = false,
                pointer = offsetPointer,
                overWaveLine = false,
                ray = m_Camera.ScreenPointToRay(offsetPointer.currentPosition)
            };

            // Reset first so a move that misses the grid leaves the cell invalid, which
            // isFreeAttackGrid, isWaitBuyAttackGrid and CheckTowerPlace read as no cell.
            m_GridPosition.x = -1;
            m_GridPosition.y = -1;

            PlacementAreaRaycast(ref offsetUIPointer);
            if (offsetUIPointer.raycast != null)
            {
                MoveGhostWithRaycastHit(offsetUIPointer.raycast.Value);
                return;
            }

            // Off the grid, fire ghosts light the wave line under them and switch off the previous
            // one, so at most one line glows; bomb ghosts fade their attack area while over the
            // battle area.
            if (m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Fire)         //火系技能塔
            {
                WavelineAreaRaycast(ref offsetUIPointer);
                if (offsetUIPointer.overWaveLine)
                {
                    WaveLineSelEffect selEffect = offsetUIPointer.wavelineHit.Value.collider.GetComponent<WaveLineSelEffect>();
                    if (selEffect != currentEffect)
                    {
                        if (currentEffect != null)
                            currentEffect.SetParticleSystem(false);
                        currentEffect = selEffect;
                        currentEffect.SetParticleSystem(true);
                    }
                }
                else if (currentEffect != null)
                {
                    currentEffect.SetParticleSystem(false);
                    currentEffect = null;
                }
            }
            else if (m_CurrentTower.controller.towerFeature == EFeatureTower.Skill_Bomb)    //炸弹塔
            {
                BattleAreaRaycast(ref offsetUIPointer);
                if (offsetUIPointer.overWaveLine)
                    m_CurrentTower.fadeOutAttackArea();
            }

            // Every off-grid path ends here, which also clears m_CurrentArea.
            MoveGhostOntoWorld(offsetUIPointer.ray, hideWhenInvalid);
        }

        protected virtual void MoveGhostWithRaycastHit(RaycastHit raycast)
        {
            // m_CurrentArea follows whichever placement area was hit.
            m_CurrentArea = raycast.collider.GetComponent<IPlacementArea>();
            if (m_CurrentArea == null)
            {
                Debug.LogError("There is not an IPlacementArea attached to the collider found on the m_PlacementAreaMask");
                return;
            }

            m_GridPosition = m_CurrentArea.WorldToGrid(raycast.point, m_CurrentTower.controller.dimensions);
            TowerFitStatus fitStatus = m_CurrentArea.Fits(m_GridPosition, m_CurrentTower.controller.dimensions);

            m_CurrentTower.Show();
            // The ghost is drawn as placeable only when the cell fits and the price is affordable;
            // the flag is kept for OnCurrencyChanged.
            m_GhostPlacementPossible = fitStatus == TowerFitStatus.Fits && IsValidPurchase();
            m_CurrentTower.Move(raycast.point, m_CurrentArea.transform.rotation, m_GhostPlacementPossible);
        }

        protected virtual void MoveGhostOntoWorld(Ray ray, bool hideWhenInvalid)
        {
            // Clearing the area makes IsGhostAtValidPosition false, which routes drops into the
            // merge, swap and skill checks.
            m_CurrentArea = null;

            if (!hideWhenInvalid)
            {
                RaycastHit worldHit;
                // A sphere miss leaves the ghost where it was; a hit moves it, flattened to y = 0,
                // and draws it as not placeable.
                Physics.SphereCast(ray, sphereCastRadius, out worldHit, float.MaxValue, ghostWorldPlacementMask);
                if (worldHit.collider == null)
                    return;

                m_CurrentTower.Show();
                Vector3 groundPoint = worldHit.point;
                groundPoint.y = 0f;
                worldHit.point = groundPoint;
                m_CurrentTower.Move(worldHit.point, worldHit.collider.transform.rotation, false);
                return;
            }

            m_CurrentTower.Hide();
        }

        //放下ghost，生成塔
        protected void PlaceGhost(UIPointer pointer)
        {
            // Re-runs the move so the area and cell match the final pointer, then builds only if
            // the cell fits; nothing is charged here, callers handle money.
            MoveGhost(pointer);

            if (m_CurrentArea != null && m_CurrentArea.Fits(m_GridPosition, m_CurrentTower.controller.dimensions) == TowerFitStatus.Fits)
            {
                Tower createdTower = Instantiate(m_CurrentTower.controller);
                createdTower.Initialize(m_CurrentArea, m_GridPosition, 0);
                // Initialised at level 0, then set to the dragged level, which is cleared after
                // use.
                createdTower.SetLevel(dragTowerLevel);
                addTower(createdTower);
                PlayToAttackEffect(createdTower.attributeId, createdTower.transform.position);
                dragTowerLevel = 0;
                CancelGhostPlacement();
            }
        }

        //塔进入攻击区的特效
        public void PlayToAttackEffect(int attributeId, Vector3 worldPos)
        {
            // Only attribute IDs 101, 105 and 109 have an effect path listed here.
            string effectPath = "";
            if (attributeId == 101)
                effectPath = "UI/Effect_Elf_Huo_DengChang_101";
            else if (attributeId == 105)
                effectPath = "UI/Effect_Elf_Shui_DengChang_105";
            else if (attributeId == 109)
                effectPath = "UI/Effect_Elf_Mu_DengChang_109";

            GameObject attackEffect = Instantiate(Resources.Load<GameObject>(effectPath));
            attackEffect.transform.position = worldPos;
            Vector3 pos = attackEffect.transform.position;
            pos.y = pos.y + 5f;
            attackEffect.transform.position = pos;
            ParticleSystem ps = attackEffect.GetComponent<ParticleSystem>();
            if (ps == null)
                ps = attackEffect.transform.GetChild(0).GetComponent<ParticleSystem>();

            ps.Play();
            Destroy(attackEffect, ps.main.duration);
        }

        protected void PlacementAreaRaycast(ref UIPointer pointer, bool force = false)
        {
            // raycast is cleared before anything else, so callers can test it for null even after
            // the UI early return.
            pointer.raycast = null;
            if (pointer.overUI && !force)
                return;

            RaycastHit placementHit;
            if (Physics.Raycast(pointer.ray, out placementHit, float.MaxValue, placementAreaMask))
                pointer.raycast = placementHit;
        }

        /// <summary>
        /// Neither this nor BattleAreaRaycast clears overWaveLine on a miss; callers pass a freshly
        /// built pointer whose flag starts false.
        /// </summary>
        protected void WavelineAreaRaycast(ref UIPointer pointer)
        {
            RaycastHit wavelineHit;
            if (Physics.Raycast(pointer.ray, out wavelineHit, float.MaxValue, waveLineMask))
            {
                pointer.wavelineHit = wavelineHit;
                pointer.overWaveLine = true;
            }
        }

        protected void BattleAreaRaycast(ref UIPointer pointer)
        {
            RaycastHit battleHit;
            if (Physics.Raycast(pointer.ray, out battleHit, float.MaxValue, battleAreaMask))
            {
                pointer.wavelineHit = battleHit;
                pointer.overWaveLine = true;
            }
        }

        protected void updateSceneTowerUpgradeStatus()
        {
        }

        protected virtual void OnCurrencyChanged()
        {
            // Re-enable first if disabled (enableRandomTowerBtn re-checks price and cap), then
            // disable if the price is now too high. Example: with price 120, money rising from 100
            // to 150 enables the button, and falling back to 100 disables it.
            if (tdBuyDisable)
                enableRandomTowerBtn();
            if (TowerPrice.instance.currentTowerPrice > EndlessLevelManager.instance.Currency.currentCurrency)
                disableRandomTowerBtn();
            updateSceneTowerUpgradeStatus();
            if (!isBuilding || m_CurrentTower == null || m_CurrentArea == null)
            {
                return;
            }

            // The ghost is redrawn at its cell with the new affordability; ghostBecameValid fires
            // only on a change from not placeable to placeable and only with a listener attached.
            bool wasPossible = (m_CurrentArea.Fits(m_GridPosition, m_CurrentTower.controller.dimensions) == TowerFitStatus.Fits) && IsValidPurchase();

            m_CurrentTower.Move(m_CurrentArea.GridToWorld(m_GridPosition, m_CurrentTower.controller.dimensions), m_CurrentArea.transform.rotation, wasPossible);
            if (wasPossible && !m_GhostPlacementPossible && ghostBecameValid != null)
            {
                m_GhostPlacementPossible = true;
                ghostBecameValid(); // Fire the ghostBecameValid event
            }
        }

        protected void OnTowerDied(DamageableBehaviour targetable)
        {
            DeselectTower();
            
        }

        void SetUpGhostTower([NotNull] Tower towerToBuild)
        {
            // Initialize hands the tower to the ghost, whose controller later serves as the
            // template for building the real tower.
            if (towerToBuild == null)
            {
                throw new ArgumentNullException("towerToBuild");
            }

            m_CurrentTower = Instantiate(towerToBuild.towerGhostPrefab);
            m_CurrentTower.Initialize(towerToBuild);
        }


        void Update()
        {
            // Ticks the delayed game-over callback until SafelyCallGameOverEvent clears it.
            if (overTimer != null)
            {
                overTimer.Tick(Time.deltaTime);
            }
            //timer是直接放在list里面的
            for (int i = listTowerTimer.Count - 1; i >= 0; i--)
            {
                // Walking from the end means a timer callback that removes entries, such as
                // growUpTower reaching delTower, does not shift timers not yet ticked this frame.
                listTowerTimer[i].Tick(Time.deltaTime);
            }

            updateLightTowerAttRise();
            
            
        }

        /// <summary>
        /// Row 2 only, columns 0 to 5 (MAX_TOWERNUM / 3 = 6). Every frame all row-2 bonuses are
        /// reset to 0, then each LightTower sets 0.1 on its left and right neighbours. Example: a
        /// light at column 2 buffs columns 1 and 3; a tower between two lights still gets 0.1,
        /// because the value is assigned, not added.
        /// </summary>
        protected void updateLightTowerAttRise()
        {
            //所有光塔左右的优先攻击塔+10%
            int rockLine = 2;
            int columnCount = MAX_TOWERNUM/3;
            for (int i = 0; i < columnCount; i++)
            {
                Tower t = FindTowerWithGridIdx(i, rockLine);    //找塔
                if (t)
                    t.attackRise = 0f; //光塔增益的rockRise的格式
            }
            for (int i = 0; i < columnCount; i++)
            {
                Tower lt = FindTowerWithGridIdx(i, rockLine);
                if (lt == null)
                    continue;
                if (lt.towerFeature != EFeatureTower.LightTower)
                    continue;
                
                //左边塔
                int newidx = i - 1;
                if (newidx >= 0)
                {
                    Tower lefttower = FindTowerWithGridIdx(newidx, rockLine);
                    if (lefttower)
                        lefttower.attackRise = 0.1f;
                }
                //右边塔
                newidx = i + 1;
                if (newidx < columnCount)
                {
                    Tower righttower = FindTowerWithGridIdx(newidx, rockLine);
                    if (righttower)
                        righttower.attackRise = 0.1f;
                }
            }
        }
    }
}
