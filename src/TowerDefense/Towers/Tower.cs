using ActionGameFramework.Health;
using Core.Utilities;
using TeldeVio;
using TowerDefense.Affectors;
using TowerDefense.Towers.Placement;
using TowerDefense.UI.HUD;
using UnityEngine;

namespace TowerDefense.Towers
{
    /// <summary>
    /// A tower on the placement grid. Its levels are its TowerLevel children, in order; only the
    /// current one is active. A tower in the wait-buy rows only waits; in the attack rows
    /// (bInAttackMode) the current level's AttackAffector fires at the monsters of its lane, which
    /// is its grid column. The collider that picks the tower sits on this object.
    /// </summary>
    public class Tower : Targetable
    {
        /// <summary>
        /// Seconds the lane lights up when a tower with PlayWaveLineFlash is placed.
        /// </summary>
        private const float WaveLineFlashTime = 1f;

        /// <summary>
        /// The prefab's name (TowerName spells them); towers of one name and level merge.
        /// </summary>
        public string towerName;

        public EFeatureTower towerFeature;

        /// <summary>
        /// The gem (101 fire, 105 water, 109 wood) that buffs match; a skill tower's skill id.
        /// </summary>
        public int attributeId;

        public int purchaseCost;

        public TowerPlacementGhost towerGhostPrefab;

        public Sprite uiImage;

        /// <summary>
        /// Cells the tower takes.
        /// </summary>
        public IntVector2 dimensions = new IntVector2(1, 1);

        public bool opponentSide;

        /// <summary>
        /// Standing in an attack row: the tower fires.
        /// </summary>
        public bool bInAttackMode;

        /// <summary>
        /// False while the battle is held (tutorial pauses): the tower keeps still.
        /// </summary>
        public bool CanAttack = true;

        /// <summary>
        /// Light up the tower's lane when it is placed.
        /// </summary>
        public bool PlayWaveLineFlash;

        /// <summary>
        /// Attack bonus from a LightTower beside it, 0.1 for +10%.
        /// </summary>
        public float attackRise;

        /// <summary>
        /// In-scene upgrades of this tower's name (versus mode).
        /// </summary>
        public int inSceneTowerLevel;

        /// <summary>
        /// The tower is charging a shot (a wood tower aims at its target meanwhile).
        /// </summary>
        public bool IsWoodCharge;

        private TowerLevel[] m_Levels;
        private bool m_Shown = true;
        private WaveLineSelEffect m_FlashingLane;

        public int currentLevel { get; protected set; }

        public TowerLevel currentTowerLevel { get; protected set; }

        public IntVector2 gridPosition { get; protected set; }

        public IPlacementArea placementArea { get; protected set; }

        public bool isAtMaxLevel
        {
            get { return currentLevel >= levels.Length - 1; }
        }

        private TowerLevel[] levels
        {
            get
            {
                if (m_Levels == null)
                {
                    m_Levels = GetComponentsInChildren<TowerLevel>(true);
                }
                return m_Levels;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            SetLevel(currentLevel);
        }

        /// <summary>
        /// Puts the tower on a cell of the area (taking it) at a level.
        /// </summary>
        public void Initialize(IPlacementArea targetArea, IntVector2 destination, int level = 0)
        {
            placementArea = targetArea;
            gridPosition = destination;
            if (targetArea != null)
            {
                transform.position = targetArea.GridToWorld(destination, dimensions);
                transform.rotation = targetArea.transform.rotation;
                targetArea.Occupy(destination, dimensions);
            }
            SetLevel(level);
            if (PlayWaveLineFlash)
            {
                FlashWaveLine();
            }
        }

        /// <summary>
        /// Shows level `level` (0 the first, kept within the tower's levels) and hides the others.
        /// </summary>
        public void SetLevel(int level)
        {
            TowerLevel[] all = levels;
            if (all.Length == 0)
            {
                return;
            }
            currentLevel = Mathf.Clamp(level, 0, all.Length - 1);
            currentTowerLevel = all[currentLevel];
            ShowLevels();
        }

        public bool UpgradeTower()
        {
            if (isAtMaxLevel)
            {
                return false;
            }
            SetLevel(currentLevel + 1);
            currentTowerLevel.PlayUpGradeEffect();
            return true;
        }

        /// <summary>
        /// The gold the next level costs, -1 at the top level.
        /// </summary>
        public int GetCostForNextLevel()
        {
            if (isAtMaxLevel)
            {
                return -1;
            }
            return levels[currentLevel + 1].cost;
        }

        public int GetSellLevel()
        {
            return currentTowerLevel != null ? currentTowerLevel.sell : 0;
        }

        /// <summary>
        /// Hides or shows the tower's model (while it is dragged only its ghost shows); a hidden
        /// tower does not fire.
        /// </summary>
        public void showTower(bool show)
        {
            m_Shown = show;
            ShowLevels();
        }

        /// <summary>
        /// Sets the tower's parts right for where it stands, after it was hidden, moved or
        /// swapped: only the current level shows, and its attack runs in attack mode only.
        /// </summary>
        public void CheckCtrl()
        {
            ShowLevels();
            if (currentTowerLevel == null)
            {
                return;
            }
            foreach (AttackAffector affector in currentTowerLevel.GetComponentsInChildren<AttackAffector>(true))
            {
                affector.enabled = bInAttackMode;
            }
        }

        /// <summary>
        /// Frees the tower's cells and removes it from the scene.
        /// </summary>
        public void Sell()
        {
            // Cleared once: a second Sell must not free a cell another tower has taken since.
            if (placementArea != null)
            {
                placementArea.Clear(gridPosition, dimensions);
                placementArea = null;
            }
            Remove();
            Destroy(gameObject);
        }

        /// <summary>
        /// One more in-scene upgrade: each raises the damage of this tower's attacks by a tenth of
        /// their base damage. Every tower of the name shares the attack prefabs, so all gain.
        /// </summary>
        public void upGradeInSceneTL()
        {
            inSceneTowerLevel++;
            foreach (AttackAffector affector in GetComponentsInChildren<AttackAffector>(true))
            {
                Damager damager = affector.projectile != null ? affector.projectile.GetComponent<Damager>() : null;
                if (damager != null)
                {
                    damager.inSceneUpGradeDamage = damager.damage * 0.1f * inSceneTowerLevel;
                }
            }
        }

        private void ShowLevels()
        {
            TowerLevel[] all = levels;
            for (int i = 0; i < all.Length; i++)
            {
                all[i].gameObject.SetActive(m_Shown && i == currentLevel);
            }
        }

        private void FlashWaveLine()
        {
            foreach (WaveLineSelEffect lane in FindObjectsOfType<WaveLineSelEffect>())
            {
                if (lane.waveLineId == gridPosition.x)
                {
                    m_FlashingLane = lane;
                    lane.SetParticleSystem(true);
                    Invoke("StopWaveLineFlash", WaveLineFlashTime);
                    return;
                }
            }
        }

        private void StopWaveLineFlash()
        {
            if (m_FlashingLane != null)
            {
                m_FlashingLane.SetParticleSystem(false);
                m_FlashingLane = null;
            }
        }
    }
}
