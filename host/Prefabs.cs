// host/ stands in for the Unity player that loads the scenes: the prefabs, registered under their
// Resources paths or held for the scene's fields, with the components and children the code looks up.
using System.Collections.Generic;
using ActionGameFramework.Health;
using ActionGameFramework.Projectiles;
using Core.Utilities;
using TeldeVio;
using TMPro;
using TowerDefense.Affectors;
using TowerDefense.Agents;
using TowerDefense.Agents.Data;
using TowerDefense.Economy;
using TowerDefense.Towers;
using TowerDefense.Towers.Data;
using TowerDefense.Towers.Placement;
using TowerDefense.Towers.Projectiles;
using TowerDefense.Towers.TowerLaunchers;
using TowerDefense.UI.HUD;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Every prefab of the build: UI panels, effects, monsters, towers and the grid tile.
    /// </summary>
    internal static class Prefabs
    {
        /// <summary>
        /// The lane monsters, index = endless_enemy resource - 100 (101 plain, 102 big, 103 the pair).
        /// </summary>
        public static readonly List<AgentConfiguration> Monsters = new List<AgentConfiguration>();

        /// <summary>
        /// The gem towers (fire, water, wood), the two skill towers, then the CopyCat, GrowUp and
        /// LightTower towers (EndlessRandomTower keeps only the first five).
        /// </summary>
        public static readonly TowerLibrary Towers = new TowerLibrary();

        /// <summary>
        /// These prefabs are held for BattleScene's fields rather than looked up by path. Register
        /// sets them, so they stay null until it runs.
        /// </summary>
        public static PlacementTile Tile;
        public static TextMoveDoTween BloodText;
        public static TextMoveDoTween BloodCrit;
        public static TextMoveDoTween BloodPoison;
        public static GameObject DropReward;
        public static Image OneTimeKill;

        /// <summary>
        /// One shared material serves every agent model, every tower model and both ghost
        /// materials.
        /// </summary>
        private static readonly Material Mat = new Material { name = "Default" };
        /// <summary>
        /// The fire gem's hit effect. Attack reads it, so Register creates it before building the
        /// towers.
        /// </summary>
        private static GameObject hitEffect;

        public static void Register()
        {
            // The order matters: the guide and panel prefabs come first, then the effects, agents,
            // hit effect and towers, then the tile and UI prefabs.
            Guide();
            Panels();
            // Six effects are registered under Resources paths; only the three FaZhen tunnel
            // circles loop.
            foreach (string path in new[] { "UI/Effect_Elf_Huo_DengChang_101", "UI/Effect_Elf_Shui_DengChang_105", "UI/Effect_Elf_Mu_DengChang_109",
                "UI/Endless/Tunel/EndlessFaZhen1", "UI/Endless/Tunel/EndlessFaZhen2", "UI/Endless/Tunel/EndlessFaZhen3" })
            {
                Effect(path, null, path.Contains("FaZhen"));
            }
            // The agent death effect is pooled and also carries a self-destroy timer.
            Effect("Prefabs/Endless/AgentDeathEffect", null, false, typeof(Poolable), typeof(SelfDestroyTimer));

            // This builds one configuration each for resources 101, 102 and 103, at indices 0..2.
            for (int resource = 101; resource <= 103; resource++)
            {
                AgentConfiguration config = ScriptableObject.CreateInstance<AgentConfiguration>();
                config.agentPrefab = Agent<MonsterAgent>(null, "Monster" + resource, 4f);
                Monsters.Add(config);
            }
            // Inserting the first entry again shifts the list so that index 1 holds 101, 2 holds
            // 102 and 3 holds 103, giving index = resource - 100. Indices 0 and 1 then refer to
            // the same configuration object.
            Monsters.Insert(0, Monsters[0]);
            // The bomb and the wood pile are registered by path and not added to Monsters. The
            // wood pile's speed of 0 leaves its NavMeshAgent speed at 0.
            Agent<BubbleBombAgent>("Prefabs/Endless/BubbleBomb", "BubbleBomb", 4f);
            Agent<WoodPileAgent>("Prefabs/Endless/WoodPile", "WoodPile", 0f);

            hitEffect = Effect(null, "HitEffect", false, typeof(SelfDestroyTimer));
            // The Add order is the library order. The attribute ids 101, 105 and 109 choose the
            // gem's launcher in Attack. The next number is the shot's attack id and the last is
            // the charge time. The feature towers get zero ids and no Attack child, since only
            // EFeatureTower.NULL builds one.
            Towers.Add(Tower("GrowUpTower", EFeatureTower.NULL, 101, 10101, 1f));
            Towers.Add(Tower("CopyCatTower", EFeatureTower.NULL, 105, 20101, 0f));
            Towers.Add(Tower("BlinkTower", EFeatureTower.NULL, 109, 30101, 0.5f));
            Towers.Add(Tower("SkillFireTower", EFeatureTower.Skill_Fire, 99902, 0, 0f));
            Towers.Add(Tower("SkillBombTower", EFeatureTower.Skill_Bomb, 99901, 0, 0f));
            Towers.Add(Tower("CopyTower", EFeatureTower.CopyCat, 0, 0, 0f));
            Towers.Add(Tower("GrowTower", EFeatureTower.GrowUp, 0, 0, 0f));
            Towers.Add(Tower("LightTower", EFeatureTower.LightTower, 0, 0, 0f));

            Tile = StandIn.Prefab(null, go =>
            {
                go.name = "PlacementTile";
                PlacementTile tile = go.AddComponent<PlacementTile>();
                tile.tileRenderer = Kit.Add<MeshRenderer>(go.transform, "Tile");
                tile.canPlaceRenderer = Kit.Add<MeshRenderer>(go.transform, "CanPlace");
                tile.towerVSRenderer = Kit.Add<MeshRenderer>(go.transform, "TowerShadow");
                tile.emptyMaterial = Named("Empty");
                tile.filledMaterial = Named("Filled");
                tile.waitBuyMat = Named("WaitBuy");
                tile.openMat = Named("Open");
                tile.destroyedMat = Named("Destroyed");
                tile.canPlaceMat = Named("CanPlace");
                tile.selectMat = Named("Blocked");
                // The can-place overlay starts disabled.
                tile.canPlaceRenderer.enabled = false;
                // The shadow renderer's material and towerVSMat are the same Material instance.
                tile.towerVSMat = tile.towerVSRenderer.sharedMaterial = Named("TowerShadow");
                tile.fire = new Texture2D { name = "Fire" };
                tile.wood = new Texture2D { name = "Wood" };
                tile.water = new Texture2D { name = "Water" };
            }).GetComponent<PlacementTile>();

            BloodText = Blood("BloodText");
            BloodCrit = Blood("BloodCrit");
            BloodPoison = Blood("BloodPoison");
            OneTimeKill = Kit.UiPrefab(null, "OneTimeKill", go => go.AddComponent<Image>()).GetComponent<Image>();
            DropReward = Kit.UiPrefab(null, "DropReward", go =>
            {
                EndlessDropReward drop = go.AddComponent<EndlessDropReward>();
                drop.Icon = Kit.Add<Image>(go.transform, "Icon");
                drop.LightParticle = Kit.Particles(go.transform, "Light");
                go.AddComponent<Image>();
                // The drop's button calls that drop's own OnClick.
                go.AddComponent<Button>().onClick.AddListener(drop.OnClick);
            });
        }

        private static Material Named(string name)
        {
            // Each call makes a fresh Material, so no two tile states share one instance.
            return new Material { name = name };
        }

        /// <summary>
        /// An effect: its ParticleSystem on child 0, as the code plays it (looping when the code ends it).
        /// </summary>
        public static GameObject Effect(string path, string name = null, bool loop = false, params System.Type[] extra)
        {
            return StandIn.Prefab(path, go =>
            {
                // When no name is given, the object keeps the name it already has, as the effects
                // registered under paths do.
                go.name = name ?? go.name;
                Kit.Particles(go.transform, "Particle System", loop: loop);
                // Extra components are added after the particle child; the death effect uses this
                // for Poolable and SelfDestroyTimer.
                foreach (System.Type type in extra)
                {
                    go.AddComponent(type);
                }
            });
        }

        /// <summary>
        /// The tutorial overlay and its cut-out mask.
        /// </summary>
        private static void Guide()
        {
            Kit.UiPrefab("UI/Guide/GuidePanel", "GuidePanel", go =>
            {
                Transform t = go.transform;
                go.AddComponent<Image>();
                Kit.Add<Image>(t, "OffectImage");
                Kit.Button(t, "Button");
                CharForeach tips = Kit.Add<CharForeach>(t, "Tips");
                tips.text = Kit.Add<Text>(tips.transform, "Text");
                Kit.Add<Image>(t, "Image_Rim");
                Kit.Particles(t, "Image_Rim/Particle System Small");
                Kit.Particles(t, "Image_Rim/Particle System Big");
                Kit.Add<Image>(t, "Image_Tip");
                Kit.Add<Text>(t, "Image_Tip/Text");
                Kit.Add<Image>(t, "Image_SkillRim").gameObject.AddComponent<ImageSkillRim>();
                Kit.Add<Image>(t, "Image_Fire1").gameObject.AddComponent<ImageFire1>();
                Kit.Add<Image>(t, "Image_Fire1/Image_1");
                Kit.Add<Image>(t, "Image_Fire1/Image_2");
                Kit.Add<Image>(t, "Image_Fire2").gameObject.AddComponent<ImageFire2>();
                Kit.Add<Image>(t, "Image_TowerPos").gameObject.AddComponent<ImageTowerPos>();
                Kit.Add<Image>(t, "Image_TowerPos2").gameObject.AddComponent<ImageTowerPos2>();
                Kit.Add<Image>(t, "Image_Wood").gameObject.AddComponent<ImageWater>();
                Kit.Add<Image>(t, "Image_Skill").gameObject.AddComponent<ImageSkill>();
                Kit.Add<Image>(t, "ImageHand");
                Kit.Add<Image>(t, "Image_Warning");
                foreach (string gem in new[] { "Image_Fire1/Huo", "Image_Fire1/Huo_02", "Image_Fire2/Huo", "Image_Fire2/Huo_02", "Image_Wood/Mu", "Image_Wood/Mu_02" })
                {
                    Kit.Particles(t, gem + "/Particle System");
                }
                // GuideCtrl is added after all the overlay's children exist.
                go.AddComponent<GuideCtrl>();
            });
            Kit.UiPrefab("GuideFile/RectGuidance_Panel", "RectGuidance_Panel", go => go.AddComponent<RectGuidance>());
        }

        /// <summary>
        /// The settlement's panels and the buff preview's item.
        /// </summary>
        private static void Panels()
        {
            Kit.UiPrefab("UI/Final/FinalPanel", "FinalPanel", go =>
            {
                FinalPanel panel = go.AddComponent<FinalPanel>();
                panel.resultText = Kit.Add<Text>(go.transform, "Result");
                panel.scoreText = Kit.Add<Text>(go.transform, "Score");
                Kit.Button(go.transform, "BackBtn").onClick.AddListener(panel.ReturnToMainMenu);
            });
            Kit.UiPrefab("UI/Favorite/FavoritePanel", "FavoritePanel", go =>
            {
                go.AddComponent<Image>();
                FavoritePanelUI panel = go.AddComponent<FavoritePanelUI>();
                panel.yesButton = Kit.Button(go.transform, "Yes");
                panel.noButton = Kit.Button(go.transform, "No");
            });
            // BuffItem reuses the card layout and hides its border.
            Kit.UiPrefab("UI/BuffPreview/BuffItem", "BuffItem", go => Card(go).BorderImage.gameObject.SetActive(false));
        }

        /// <summary>
        /// A buff card: icon, frame, quality, name, brief and the particle shown when selected.
        /// </summary>
        public static SelectBuffIcon Card(GameObject go)
        {
            SelectBuffIcon card = go.AddComponent<SelectBuffIcon>();
            go.AddComponent<Image>();
            card.Icon = Kit.Add<Image>(go.transform, "Icon");
            card.BorderImage = Kit.Add<Image>(go.transform, "Border");
            card.QualityImage = Kit.Add<Image>(go.transform, "Quality");
            card.Name = Kit.Add<Text>(go.transform, "Name");
            card.Effect = Kit.Add<Text>(go.transform, "Effect");
            // The selection particle loops; the other card parts are static images and texts.
            card.myPS = Kit.Particles(go.transform, "PS/Particle System", loop: true);
            return card;
        }

        /// <summary>
        /// A floating damage number, pooled.
        /// </summary>
        private static TextMoveDoTween Blood(string name)
        {
            return Kit.UiPrefab(null, name, go =>
            {
                go.AddComponent<Poolable>();
                // TextMoveDoTween's text is a TextMeshProUGUI on the same object.
                go.AddComponent<TextMoveDoTween>().text = go.AddComponent<TextMeshProUGUI>();
            }).GetComponent<TextMoveDoTween>();
        }

        /// <summary>
        /// A monster, bomb or wood pile: the agent with its NavMeshAgent, loot, pool entry,
        /// animator (AgentActionState Move 0, GetHit 1, Attack 2, Death 3), health bar, model and
        /// status particles.
        /// </summary>
        private static T Agent<T>(string path, string name, float speed) where T : Agent
        {
            return StandIn.Prefab(path, go =>
            {
                go.name = name;
                T agent = go.AddComponent<T>();
                go.AddComponent<LootDrop>();
                go.AddComponent<Poolable>();
                // GetComponent adds nothing here, so the NavMeshAgent must already be on the
                // object StandIn.Prefab hands over. The given speed is doubled: a monster's 4
                // becomes 8, and the wood pile stays at 0.
                go.GetComponent<NavMeshAgent>().speed = speed * 2f;
                Animator animator = go.AddComponent<Animator>();
                string[] states = { "Move", "GetHit", "Attack", "Death" };
                for (int i = 0; i < states.Length; i++)
                {
                    // Move lasts 1 and the other states 0.5. Each state's position sets
                    // AgentActionState, from Move 0 to Death 3.
                    animator.AddState(states[i], i == 0 ? 1f : 0.5f, "AgentActionState", i);
                }
                agent.ActionAnimator = animator;
                agent.healthBar = Kit.Add<HealthVisualizer>(go.transform, "HealthBar");
                agent.healthBar.gameObject.AddComponent<LookAtSceneCamera>();
                // The health bar turns toward the scene camera; its Bar and Background are
                // separate transforms.
                agent.healthBar.healthBar = Kit.Obj(agent.healthBar.transform, "Bar").transform;
                agent.healthBar.backgroundBar = Kit.Obj(agent.healthBar.transform, "Background").transform;
                Kit.Add<MeshRenderer>(go.transform, "Model").material = Mat;
                agent.SlowDownParticle = Kit.Particles(go.transform, "SlowDown", loop: true);
                agent.FrostParticle = Kit.Particles(go.transform, "Frost", loop: true);
                agent.PoisonParticle = Kit.Particles(go.transform, "Poison", loop: true);
                agent.PoisonEndParticle = Kit.Particles(go.transform, "PoisonEnd");
                agent.FireSkillParticle = Kit.Particles(go.transform, "FireSkill");
                agent.WoodAimEffect = Kit.Particles(go.transform, "WoodAim", loop: true);
                agent.spawnParticle = Kit.Particles(go.transform, "Spawn");
                // Only the bubble bomb gets the normal and explode effects.
                if (agent is BubbleBombAgent bomb)
                {
                    bomb.NormalEffect = Kit.Particles(go.transform, "Normal", loop: true);
                    bomb.ExplodeEffect = Kit.Particles(go.transform, "Explode", loop: true);
                }
            }).GetComponent<T>();
        }

        /// <summary>
        /// A tower with five levels (Level0..Level4; upgrading to level L costs 100 L, a tower of
        /// level L sells for 50 (L + 1)) and its ghost. A gem tower's level has an Attack child:
        /// AttackAffector and a launcher, with a model whose "Attack" state calls
        /// TowerFireTrigger.OnFire; its shots deal 20 per level with the element's attack id (the fire
        /// gem's two top levels also explode among the monsters around their target).
        /// </summary>
        private static Tower Tower(string name, EFeatureTower feature, int attributeId, int attackId, float chargeTime)
        {
            // The ghost is built first so the tower prefab can reference it. Its 8-unit box is on
            // layer 0, and only the bomb skill ghost gets an attack-area mesh.
            TowerPlacementGhost ghost = StandIn.Prefab(null, go =>
            {
                go.name = name + "Ghost";
                TowerPlacementGhost placementGhost = go.AddComponent<TowerPlacementGhost>();
                placementGhost.ghostCollider = Kit.Box(go, 0, new Vector3(8f, 8f, 8f));
                placementGhost.material = placementGhost.invalidPositionMaterial = Mat;
                Kit.Add<MeshRenderer>(go.transform, "Model").material = Mat;
                if (feature == EFeatureTower.Skill_Bomb)
                {
                    placementGhost.attackArea = Kit.Add<MeshRenderer>(go.transform, "AttackArea").gameObject;
                }
            }).GetComponent<TowerPlacementGhost>();

            return StandIn.Prefab(null, go =>
            {
                go.name = name;
                Tower tower = go.AddComponent<Tower>();
                tower.towerName = name;
                tower.towerFeature = feature;
                tower.attributeId = attributeId;
                tower.towerGhostPrefab = ghost;
                // The tower's 8-unit box fills 0.8 of a cell and is on the Tower layer that the
                // HUD's tower selection mask tests.
                Kit.Box(go, Layers.Tower, new Vector3(8f, 8f, 8f));
                for (int level = 0; level < 5; level++)
                {
                    TowerLevel towerLevel = Kit.Add<TowerLevel>(go.transform, "Level" + level);
                    // For example, Level0 costs 0 and sells for 50, Level2 costs 200 and sells for
                    // 150, and Level4 costs 400 and sells for 250.
                    towerLevel.cost = 100 * level;
                    towerLevel.sell = 50 * (level + 1);
                    towerLevel.upgradeEffect = Kit.Particles(towerLevel.transform, "Upgrade");
                    towerLevel.canPlaceEffect = Kit.Obj(towerLevel.transform, "CanPlace");
                    // The can-place marker starts hidden.
                    towerLevel.canPlaceEffect.SetActive(false);
                    if (feature == EFeatureTower.NULL)
                    {
                        // Damage is 20 (level + 1), so level 0 deals 20 and level 4 deals 100. The
                        // chain rate is 1 only when attributeId is 101 and the level is 3 or 4;
                        // every other case gets 0.
                        Attack(towerLevel.transform, name + "Shot" + level, attributeId, attackId, 20 * (level + 1), chargeTime, attributeId == 101 && level >= 3 ? 1f : 0f);
                    }
                }
            }).GetComponent<Tower>();
        }

        /// <summary>
        /// A level's attack: the fire gem strikes at once (hitscan), the water gem's shot homes in,
        /// the wood gem's shell flies in an arc at where the monster stands.
        /// </summary>
        private static void Attack(Transform level, string shot, int gem, int attackId, float damage, float chargeTime, float chain)
        {
            AttackAffector attack = Kit.Add<AttackAffector>(level, "Attack");
            // Gem 101 gets a hitscan launcher and 105 a homing one. Every other id, here 109,
            // falls through to the ballistic launcher.
            if (gem == 101)
            {
                HitscanLauncher launcher = attack.gameObject.AddComponent<HitscanLauncher>();
                launcher.fireParticleObj = hitEffect;
                launcher.fireParticleSystem1 = Kit.Particles(attack.transform, "Fire1");
                launcher.fireParticleSystem2 = Kit.Particles(attack.transform, "Fire2");
            }
            else if (gem == 105)
            {
                attack.gameObject.AddComponent<HomingLauncher>().fireParticleSystem = Kit.Particles(attack.transform, "Fire1");
            }
            else
            {
                attack.gameObject.AddComponent<BallisticLauncher>();
            }
            // Each attack has a single fire point.
            attack.projectilePoints = new[] { Kit.Obj(attack.transform, "FirePoint").transform };
            attack.chargeTime = chargeTime;
            attack.fireAnimator = Kit.Add<Animator>(attack.transform, "Model");
            // The Attack state lasts 0.5, and its OnFire event comes at 0.2. TowerFireTrigger sits
            // on the same Model object, linked back to this affector.
            attack.fireAnimator.AddState("Attack", 0.5f);
            attack.fireAnimator.AddEvent("Attack", 0.2f, "OnFire");
            Kit.Add<TowerFireTrigger>(attack.transform, "Model").Affector = attack;
            // Each level gets its own projectile prefab, named after the tower and the level.
            attack.projectile = StandIn.Prefab(null, go =>
            {
                go.name = shot;
                go.AddComponent<Poolable>();
                go.AddComponent<Damager>().damage = damage;
                BallisticAttack ballisticAttack = go.AddComponent<BallisticAttack>();
                ballisticAttack.attributeId = attackId;
                ballisticAttack.chainAttackRate = chain;
                if (gem == 101)
                {
                    // The hitscan shot returns early, so it gets neither a self-destroy timer nor
                    // a moving projectile.
                    go.AddComponent<HitscanAttack>();
                    return;
                }
                go.AddComponent<SelfDestroyTimer>();
                if (gem == 105)
                {
                    HomingLinearProjectile homing = go.AddComponent<HomingLinearProjectile>();
                    // The homing shot starts at speed 40 and accelerates by 40.
                    homing.startSpeed = 40f;
                    homing.acceleration = 40f;
                }
                else
                {
                    BallisticProjectile shell = go.AddComponent<BallisticProjectile>();
                    // The ballistic shell flies at speed 200 and hits within a radius of 6.
                    shell.speed = 200f;
                    shell.hitRadius = 6f;
                }
            });
        }
    }
}
