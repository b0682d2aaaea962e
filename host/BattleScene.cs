// host/ stands in for the Unity player that loads the scenes: the endless battle scene, laid out
// as the scene file would hold it.
using System.Collections.Generic;
using Core.Utilities;
using TeldeVio;
using TMPro;
using TowerDefense.Cameras;
using TowerDefense.Level;
using TowerDefense.Nodes;
using TowerDefense.Towers.Placement;
using TowerDefense.UI.HUD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The endless battle: cameras, the HUD canvas under UICamera/BottomCanvas, five lanes running
    /// from z 110 down to the bases at z 40 (lane n at x = 10 (n - 1)), the 5x4 tower grid below them
    /// (cell (x, y) centred at x = 10 x, z = 10 y + 5; rows 2-3 attack the lane of their column),
    /// the boss beyond the lanes and the managers.
    /// </summary>
    internal static class BattleScene
    {
        private const float Cell = 10f;
        private const float LaneStartZ = 110f;
        private const float LaneEndZ = 40f;
        private const float SecondBaseZ = 30f;

        /// <summary>
        /// The middle of lane 1..5.
        /// </summary>
        public static Vector3 LaneMiddle(int lane)
        {
            // Halfway along the lane's z span from 40 to 110: lane 3 gives (20, 0, 75), which is
            // also the centre that BattleArea is placed on below.
            return new Vector3((lane - 1) * Cell, 0f, (LaneStartZ + LaneEndZ) / 2f);
        }

        public static void Build()
        {
            Kit.Add<EventSystem>(null, "EventSystem");
            Kit.Add<FPSDisplay>(null, "FPSDisplay");
            // The scene camera sits above the middle lane (x 20) at height 100 and z 60.
            // orthographicSize 70 is the half-height of the view when the camera is orthographic.
            // BackCamera copies that position so both cameras look from the same point.
            Camera sceneCamera = Kit.Add<Camera>(null, "SceneCamera3D");
            sceneCamera.orthographicSize = 70f;
            sceneCamera.transform.position = new Vector3(2f * Cell, 100f, 60f);
            Kit.Add<Camera>(null, "BackCamera").transform.position = sceneCamera.transform.position;
            sceneCamera.gameObject.AddComponent<ViewPortAdj>();
            // The high-quality post-processing profile is looked up by name in Resources.
            // Resources.Load yields null when nothing is found under that name.
            sceneCamera.gameObject.AddComponent<PostProcessorConfigurationSelector>().highQualityProfile = Resources.Load<PostProcessingProfile>("HighQualityProfile");
            Kit.Obj(null, "MainUI", true);
            Kit.Obj(null, "ParticleSystemObject");

            // Every level manager lives on this one object. Hud later reads TowerPrice from it
            // with GetComponent and also adds EndlessDropManager to it.
            GameObject managers = Kit.Obj(null, "LevelManager");
            EndlessLevelManager level = managers.AddComponent<EndlessLevelManager>();
            // GetComponent adds nothing here. An EndlessWaveManager must already be on
            // LevelManager once EndlessLevelManager is added, or Board fails when it fills
            // waves.waves.
            EndlessWaveManager waves = managers.GetComponent<EndlessWaveManager>();
            managers.AddComponent<AgentInsManager>();
            // Two distinct EndlessBuffManager types, one from each namespace, both go on the
            // managers object; the qualified names keep them apart.
            managers.AddComponent<TeldeVio.EndlessBuffManager>();
            managers.AddComponent<TowerDefense.Level.EndlessBuffManager>();
            managers.AddComponent<EndlessBossSkillManager>();
            managers.AddComponent<TowerPrice>();
            level.TowerLibrary = Prefabs.Towers;
            level.StartingCurrency = 300;

            // The order of these calls matters. Board fills the lists of the level and wave
            // managers created above. Boss must exist before Hud, because Hud hands it its Title
            // image. Hud reads TowerPrice.startPrice, so TowerPrice must already be on managers.
            Board(level, waves);
            Hud(managers, Boss());
        }

        /// <summary>
        /// The lanes with their nodes, spawners, tunnels and colliders; the grid; the bases.
        /// </summary>
        private static void Board(EndlessLevelManager level, EndlessWaveManager waves)
        {
            // One WaveLines object gathers a burn effect per lane, added in lane order, plus a
            // single bomb effect shared by all lanes.
            EndlessWaveLineManager lineEffects = Kit.Add<EndlessWaveLineManager>(null, "WaveLines");
            lineEffects.BombEffect = Kit.Particles(lineEffects.transform, "BombEffect");
            List<PlayerHomeBase> bases = new List<PlayerHomeBase>();
            // Lanes are numbered 1..5. Every list filled in this loop gets exactly one entry per
            // lane, in order, so index i belongs to lane i + 1. These lists are the start and end
            // nodes, the waves, the tunnels, the burn effects and the home bases.
            for (int lane = 1; lane <= 5; lane++)
            {
                Transform t = Kit.Obj(null, "Lanes/Lane" + lane).transform;
                // The lane root carries the x offset, so the nodes below set only z. For example,
                // lane 2 has Start at (10, 0, 110), End at (10, 0, 40) and SecondBase at (10, 0,
                // 30).
                t.position = new Vector3((lane - 1) * Cell, 0f, 0f);
                Node start = Kit.Add<Node>(t, "Start");
                Node end = Kit.Add<Node>(t, "End");
                Node secondBase = Kit.Add<Node>(t, "SecondBase");
                start.transform.localPosition = new Vector3(0f, 0f, LaneStartZ);
                end.transform.localPosition = new Vector3(0f, 0f, LaneEndZ);
                secondBase.transform.localPosition = new Vector3(0f, 0f, SecondBaseZ);
                // Start links only to End. The switch component on Start is given End and
                // SecondBase, in that order.
                start.gameObject.AddComponent<FixedNodeSelector>().linkedNodes.Add(end);
                start.gameObject.AddComponent<EndlessSwitchHomeBase>().AllHomeBase = new[] { end, secondBase };
                level.StartingNodeList.Add(start);
                level.EndNodeList.Add(end);

                EndlessWave wave = Kit.Add<EndlessWave>(t, "Wave");
                // The wave takes the 1-based lane number, while the selection effect below takes
                // the 0-based index lane - 1.
                wave.WaveLineId = lane;
                wave.StartingNode = start;
                // Each lane's wave gets the whole monster list, including its duplicated first
                // entry.
                wave.AgentConfigurationList.AddRange(Prefabs.Monsters);
                waves.waves.Add(wave);
                MeshRenderer tunnel = Kit.Add<MeshRenderer>(t, "Tunel");
                // The tunnel mesh sits on the Start node at z 110, where the lane begins.
                tunnel.transform.localPosition = start.transform.localPosition;
                waves.TunelList.Add(tunnel);

                GameObject line = Kit.Obj(t, "Line");
                line.transform.localPosition = new Vector3(0f, 0f, (LaneStartZ + LaneEndZ) / 2f);
                // The lane collider is centred at z 75 and is 70 long, so it covers z 40..110. It
                // is 8 wide, 0.8 of a cell, which leaves a 2-unit gap between neighbouring lanes.
                // It is on the WaveLine layer that the HUD's wave-line mask tests.
                Kit.Box(line, Layers.WaveLine, new Vector3(Cell * 0.8f, 1f, LaneStartZ - LaneEndZ));
                WaveLineSelEffect select = line.AddComponent<WaveLineSelEffect>();
                select.waveLineId = lane - 1;
                select.selectEffect = Kit.Particles(line.transform, "Select", loop: true);
                lineEffects.WaveLineEffectList.Add(Kit.Particles(line.transform, "Burn"));

                // Home bases are separate roots under HomeBases, not children of the lane. Each
                // sits at its lane's End position, z 40.
                PlayerHomeBase home = Kit.Add<PlayerHomeBase>(null, "HomeBases/HomeBase" + lane);
                home.transform.position = new Vector3((lane - 1) * Cell, 0f, LaneEndZ);
                bases.Add(home);
            }
            // The array keeps lane order, so HomeBases[0] is lane 1.
            level.HomeBases = bases.ToArray();

            GameObject battleArea = Kit.Obj(null, "BattleArea");
            battleArea.transform.position = LaneMiddle(3);
            // One box spans all five lanes: 50 wide, centred on lane 3 at x 20, so it covers x
            // -5..45 and z 40..110.
            Kit.Box(battleArea, Layers.BattleArea, new Vector3(5f * Cell, 1f, LaneStartZ - LaneEndZ));

            GameObject gridObject = Kit.Obj(null, "PlaceTowerGrid");
            gridObject.tag = "PlaceTower";
            // The grid root is shifted half a cell to x -5, so cell columns line up with the
            // lanes. The collider centre (25, 0, 20) is local, so the 50 by 40 box covers world x
            // -5..45 and z 0..40. That is 5 columns by 4 rows ending where the lanes end.
            gridObject.transform.position = new Vector3(-Cell / 2f, 0f, 0f);
            Kit.Box(gridObject, Layers.Placement, new Vector3(5f * Cell, 1f, 4f * Cell)).center = new Vector3(2.5f * Cell, 0f, 2f * Cell);
            TowerPlacementGridEndless grid = gridObject.AddComponent<TowerPlacementGridEndless>();
            grid.placementTile = Prefabs.Tile;
            // The 5 by 4 dimensions and the 10-unit gridSize must agree with the collider size
            // above; change them together.
            grid.dimensions = new IntVector2(5, 4);
            grid.gridSize = Cell;
            level.SelfPlacementArea = grid;
        }

        /// <summary>
        /// The boss and its animation events: "summonEnd" after the Summon state, "death" after
        /// Death. Its skill title is in the HUD.
        /// </summary>
        private static EndlessBossCtrl Boss()
        {
            EndlessBossCtrl boss = Kit.Add<EndlessBossCtrl>(null, "Boss");
            // The boss waits on the middle lane, 20 units beyond the lane starts, at (20, 0, 130).
            boss.transform.position = new Vector3(2f * Cell, 0f, LaneStartZ + 20f);
            Animator animator = boss.gameObject.AddComponent<Animator>();
            // The "State" parameter selects states 0..3. The Summon and Death events are placed at
            // 2 and 1.5, the same values as those states' lengths, so they come at each state's
            // end.
            animator.AddState("Standing", 1f, "State", 0);
            animator.AddState("Summon", 2f, "State", 1);
            animator.AddEvent("Summon", 2f, "FireAnimationEvent", "summonEnd");
            animator.AddState("Walk", 1f, "State", 2);
            animator.AddState("Death", 1.5f, "State", 3);
            animator.AddEvent("Death", 1.5f, "FireAnimationEvent", "death");
            boss.BossAnimator = animator;
            boss.deadPS = Kit.Particles(boss.transform, "DeadPS");
            boss.deadMoney = Kit.Particles(boss.transform, "DeadMoney");
            return boss;
        }

        /// <summary>
        /// UICamera with the battle controller and the pointer input, and its canvas: the HUD panel,
        /// the settlement, the buff cards, the overlay masks.
        /// </summary>
        private static void Hud(GameObject managers, EndlessBossCtrl boss)
        {
            GameObject uiCamera = Kit.Obj(null, "UICamera");
            EndlessGameUI gameUI = uiCamera.AddComponent<EndlessGameUI>();
            uiCamera.AddComponent<EndlessTowerInput>();
            // Each mask turns a layer index into a single bit with 1 << layer, matching the layers
            // Board and the tower prefabs put their colliders on. The ghost mask ORs two bits, so
            // a placement ray can hit either a wave line or the battle area.
            gameUI.placementAreaMask = 1 << Layers.Placement;
            gameUI.waveLineMask = 1 << Layers.WaveLine;
            gameUI.battleAreaMask = 1 << Layers.BattleArea;
            gameUI.towerSelectionLayer = 1 << Layers.Tower;
            gameUI.ghostWorldPlacementMask = (1 << Layers.WaveLine) | (1 << Layers.BattleArea);
            gameUI.bloodText = Prefabs.BloodText;
            gameUI.bloodCrit = Prefabs.BloodCrit;
            gameUI.bloodPoison = Prefabs.BloodPoison;
            gameUI.TowerAppearEffectPrefab = Prefabs.Effect(null, "AppearEffect");
            gameUI.TowerUpgradeEffectPrefab = Prefabs.Effect(null, "UpgradeEffect");
            gameUI.TowerAppearEffectPrefabGuide = Prefabs.Effect(null, "AppearEffectGuide");
            gameUI.TowerUpgradeEffectPrefabGuide = Prefabs.Effect(null, "UpgradeEffectGuide");
            // Each chained assignment gives both slots of an element the same prefab; water and
            // wood below do the same.
            gameUI.fireAppearEffect1 = gameUI.fireAppearEffect2 = Prefabs.Effect(null, "FireAppearEffect");
            gameUI.waterAppearEffect1 = gameUI.waterAppearEffect2 = Prefabs.Effect(null, "WaterAppearEffect");
            gameUI.woodAppearEffect1 = gameUI.woodAppearEffect2 = Prefabs.Effect(null, "WoodAppearEffect");

            RectTransform canvas = (RectTransform)Kit.Obj(uiCamera.transform, "BottomCanvas", true).transform;
            // 0.06666667 is 1/15, so the 1080 by 1920 canvas spans 72 by 128 world units.
            canvas.localScale = Vector3.one * 0.06666667f;
            canvas.sizeDelta = new Vector2(1080f, 1920f);
            EndlessUIStart start = canvas.gameObject.AddComponent<EndlessUIStart>();
            Transform panel = Kit.Add<CanvasGroup>(canvas, "Panel").transform;
            Kit.Add<Image>(panel, "Bottom");

            Button buy = Kit.Button(panel, "TowerBuyBtn");
            EndlessRandomTower random = buy.gameObject.AddComponent<EndlessRandomTower>();
            random.randomBtn = buy;
            random.NormalDesc = Kit.Add<Text>(buy.transform, "Desc");
            // The price label is filled once, at build time, from TowerPrice.startPrice on the
            // managers object.
            Kit.Add<TextMeshProUGUI>(buy.transform, "cashText").text = managers.GetComponent<TowerPrice>().startPrice.ToString();

            EndlessSwitchSpeed speed = Kit.Button(panel, "SwitchSpeed").gameObject.AddComponent<EndlessSwitchSpeed>();
            speed.Icon = Kit.Add<Image>(speed.transform, "Icon");
            // The speed sprites are stored in order, index 0 then 1, and loaded by their Resources
            // paths.
            speed.SpriteList.Add(Resources.Load<Sprite>("UI/Endless/Speed/1"));
            speed.SpriteList.Add(Resources.Load<Sprite>("UI/Endless/Speed/2"));

            EndlessBossHPManager hp = Kit.Add<EndlessBossHPManager>(panel, "BossHPBar");
            hp.BossImage = Kit.Add<Image>(hp.transform, "BossImage");
            hp.HPImage1 = Kit.Add<Image>(hp.transform, "HP1");
            hp.HPImage2 = Kit.Add<Image>(hp.transform, "HP2");
            hp.WaveNumText = Kit.Add<TextMeshProUGUI>(hp.transform, "WaveNum");
            hp.BossInfo = Kit.Add<Text>(hp.transform, "BossInfo");
            hp.HPInfoText = Kit.Add<Text>(hp.transform, "HPInfo");

            EndlessScoreManager score = Kit.Add<EndlessScoreManager>(panel, "Score");
            score.ScoreText = Kit.Add<TextMeshProUGUI>(score.transform, "ScoreText");
            // DoubleHit is a child object that starts hidden; its text is nested under it.
            score.DoubleHit = Kit.Add<CanvasGroup>(score.transform, "DoubleHit").gameObject;
            score.DoubleHitText = Kit.Add<Text>(score.DoubleHit.transform, "Text");
            score.DoubleHit.SetActive(false);
            score.OneTimeKillObj = Prefabs.OneTimeKill;

            // The time text starts hidden, while the countdown text stays visible.
            start.timeTextNew = Kit.Add<TextMeshProUGUI>(panel, "TimeInfo/TimeText");
            start.timeTextNew.gameObject.SetActive(false);
            start.countDownTextNew = Kit.Add<TextMeshProUGUI>(panel, "CountDown");
            // The boss's skill title is an image on the HUD panel, handed to the boss controller
            // built in Boss.
            boss.Title = Kit.Add<Image>(panel, "BossSkillTitle");

            // Both energy skill buttons get the same children, with the level label starting at
            // "Lv.1".
            foreach (string skill in new[] { "FireSkillBtn", "BombSkillBtn" })
            {
                Transform button = Kit.Button(panel, "Energy/" + skill).transform;
                Kit.Add<Image>(button, "Image");
                Kit.Add<TextMeshProUGUI>(button, "Image/EnergyText");
                Kit.Add<Text>(button, "Level/Text").text = "Lv.1";
                Kit.Particles(button, "Effect_UI_JiNengTuBiao/03 (7)", loop: true);
            }
            // A single energy counter sits beside the two skill buttons.
            Kit.Add<TextMeshProUGUI>(panel, "Energy/EnergyShow/EnergyText");

            EndlessBuffPreview preview = Kit.Button(panel, "BuffPreviewButton").gameObject.AddComponent<EndlessBuffPreview>();
            // The preview panel is a child of the canvas, not of the HUD panel, so the panel's
            // CanvasGroup settings do not reach it.
            preview.Panel = Kit.Obj(canvas, "BuffPreviewPanel");
            preview.Content = Kit.Obj(preview.Panel.transform, "Content");
            preview.BackBtn = Kit.Button(preview.Panel.transform, "BackBtn");
            preview.NoBuffText = Kit.Add<Text>(preview.Panel.transform, "NoBuffText");
            // NoBuffText gets its fixed caption here.
            preview.NoBuffText.text = "暂无buff";

            EndlessCurrencyUI currency = Kit.Add<EndlessCurrencyUI>(panel, "Currency");
            currency.DisplayText = Kit.Add<TextMeshProUGUI>(currency.transform, "GoldText");
            Kit.Add<Image>(currency.transform, "CurrencyImage");
            Kit.Particles(currency.transform, "CurrencyImage/Effect_UI_JinBi_HuoDe/Particle System (6)");

            EndlessHomeBaseHPManager hearts = Kit.Add<EndlessHomeBaseHPManager>(panel, "HomeBaseHP");
            // Exactly five heart images, Heart0..Heart4, matching the five home bases built in
            // Board.
            for (int i = 0; i < 5; i++)
            {
                hearts.HeartList.Add(Kit.Add<Image>(hearts.transform, "Heart" + i).gameObject);
            }
            hearts.hpTxt = Kit.Add<Text>(hearts.transform, "HpText");
            hearts.ps = Kit.Particles(hearts.transform, "PS");

            EndlessViewObtainedProps props = Kit.Add<EndlessViewObtainedProps>(panel, "BottomUI/PropsObtained");
            props.RewardInfoUI = Kit.Obj(props.transform, "RewardInfo");
            props.PrimaryTreasure = Kit.Add<Text>(props.RewardInfoUI.transform, "Primary");
            props.MiddleTreasure = Kit.Add<Text>(props.RewardInfoUI.transform, "Middle");
            props.AdvancedTreasure = Kit.Add<Text>(props.RewardInfoUI.transform, "Advanced");
            props.Gold = Kit.Add<Text>(props.RewardInfoUI.transform, "Gold");
            Kit.Button(props.transform, "PropButton").onClick.AddListener(props.OnClick);

            GM gm = Kit.Add<GM>(panel, "GM");
            Kit.Button(gm.transform, "GMButton").onClick.AddListener(gm.OnClick);
            gm.GMPanel = Kit.Obj(gm.transform, "GMPanel");
            gm.RandomText = Kit.Add<Text>(gm.GMPanel.transform, "RandomText");
            // The two arrays pair by index: button i calls the method at position i. The loop
            // bounds on gmButtons and indexes gmActions, so both must keep the same length.
            string[] gmButtons = { "Gold", "CopyCat", "GrowUp", "Blink", "MergeMode", "Energy", "Close" };
            UnityEngine.Events.UnityAction[] gmActions = { gm.OnClick1, gm.OnClick2, gm.OnClick3, gm.OnClick4, gm.OnClick5, gm.OnClick6, gm.OnClick7 };
            for (int i = 0; i < gmButtons.Length; i++)
            {
                Kit.Button(gm.GMPanel.transform, gmButtons[i]).onClick.AddListener(gmActions[i]);
            }
            // The scene loader sits on GMPanel itself, and its three buttons call its methods.
            TowerDefense.UI.SceneLoader loader = gm.GMPanel.AddComponent<TowerDefense.UI.SceneLoader>();
            Kit.Button(gm.GMPanel.transform, "Restart").onClick.AddListener(loader.RestartCurrentScene);
            Kit.Button(gm.GMPanel.transform, "LevelSelect").onClick.AddListener(loader.LoadScene);
            Kit.Button(gm.GMPanel.transform, "Quit").onClick.AddListener(loader.quitGame);

            // The drop manager joins the others on LevelManager; the drops it spawns go under the
            // HUD panel's Drops object.
            EndlessDropManager drops = managers.AddComponent<EndlessDropManager>();
            drops.DropPrefab = Prefabs.DropReward;
            drops.DropParent = Kit.Obj(panel, "Drops").transform;

            // The settlement UI is a canvas child held by EndlessUIStart. Its result text and
            // return button sit under BgMask.
            start.SettlementUI = Kit.Obj(canvas, "SettlementUI");
            EndlessSettlement settlement = Kit.Add<EndlessSettlement>(start.SettlementUI.transform, "BgMask");
            settlement.EffectPrefabObject = Prefabs.Effect(null, "VictoryEffect");
            settlement.FinalWaveText = Kit.Add<Text>(settlement.transform, "FinalWave");
            Kit.Button(settlement.transform, "ReturnBtn").onClick.AddListener(settlement.ReturnToMainMenu);

            EndlessMaskUI mask = Kit.Add<EndlessMaskUI>(canvas, "MaskUI");
            mask.TransparencyMask = Kit.Add<Image>(mask.transform, "Transparency");
            EndlessBuffSelect select = Kit.Add<EndlessBuffSelect>(canvas, "BuffSelect");
            // There are three cards, and each card's Index equals its position in IconList. Each
            // card's own Button calls that card's OnClick.
            for (int i = 0; i < 3; i++)
            {
                SelectBuffIcon card = Prefabs.Card(Kit.Obj(select.transform, "Card" + i));
                card.Index = i;
                card.gameObject.AddComponent<Button>().onClick.AddListener(card.OnClick);
                select.IconList.Add(card);
            }
            select.SelectBtn = Kit.Button(select.transform, "SelectBtn");
            select.EffectPrefabObject = Prefabs.Effect(null, "SelectEffect", true);

            // The dark background and the start mask go to EndlessUIStart too, alongside the
            // countdown and settlement it already holds.
            start.darkGroundImg = Kit.Add<Image>(canvas, "DarkGround").gameObject;
            start.uiStartMssk = Kit.Add<Image>(canvas, "UIStartMask");
        }
    }
}
