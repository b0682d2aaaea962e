/*
 * Drives battles through HostRun and Battle with typed commands (wait, click, drag, screen) and
 * checks the drop icon, the gold counter, the props panel, the favourite prompt and the final
 * panel. PlayerPrefs.txt in HostRun.Dir is read back to see what was saved. Screens cuts a run's
 * output at each screen command so each assert targets what one screen showed. The last two tests
 * skip the host: they build the props panel or settlement list on a bare GameObject, fill
 * EndlessDropManager's obtained list by hand and call the panel directly.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Protobuf;
using TeldeVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// Drops, the obtained-props panel and the settlement panels, then their rules.
    /// </summary>
    public class DropTests
    {
        /// <summary>
        /// Waits out the start, plays the Defence commands and picks the first offered card.
        /// </summary>
        private const string Start = "wait 8\n" + Defence + "click Card0\nclick SelectBtn\n";
        /// <summary>
        /// The log line a picked-up gold drop of 10 writes; the tap test and the auto-pickup test
        /// both look for it.
        /// </summary>
        private const string GoldDrop = "获得掉落：Gold id 0 ×10";

        /// <summary>
        /// Picks a buff at each level until the hearts run out (no towers are built).
        /// </summary>
        private static readonly string ToTheEnd = "wait 8\n" + Repeat("click Card0\nclick SelectBtn\nwait 60\n", 6);
        /// <summary>
        /// The output cut at each "> screen" command: [0] is what came before the first.
        /// </summary>
        private static string[] Screens(string output)
        {
            // Part n holds screen n's dump followed by the log of the commands after it, up to the
            // next screen.
            return output.Split("> screen\n");
        }

        private static string Prefs()
        {
            // The host saves its prefs as text in the run folder, so tests can check the saved
            // keys.
            return File.ReadAllText(Path.Combine(HostRun.Dir, "PlayerPrefs.txt"));
        }

        /// <summary>
        /// The drop is tapped once the last kill's gold effect is over, so the effect after the tap is
        /// the drop's.
        /// </summary>
        [Fact]
        public void LevelOneDropIsTappedForGoldAndCountedInThePropsPanel()
        {
            using (Battle battle = new Battle(2))
            {
                string shown = battle.Run(Defence + "screen");
                // Polls every 0.5 s, for up to 30 s, until the drop icon shows.
                for (int i = 0; i < 60 && !shown.Contains("DropReward(Clone)/Icon"); i++)
                {
                    shown = battle.Run("wait 0.5\nscreen");
                }
                // The extra 1.5 s lets the last kill's gold effect end; the next assert proves no
                // currency effect is playing before the tap.
                shown = battle.Run("wait 1.5\nscreen");
                Assert.Contains("设置了掉率1", battle.Log);
                Assert.Contains("Drops/DropReward(Clone)/Icon <UI/Props/1>", shown);
                Assert.DoesNotContain("Effect_UI_JinBi_HuoDe", shown);
                // The current gold is read from the label, so the tap can be required to add
                // exactly 10.
                int gold = int.Parse(Regex.Match(shown, "GoldText \"(\\d+)\"").Groups[1].Value);

                // One tap must log the drop, add 10 gold, play the currency effect and remove the
                // icon.
                string after = battle.Run("click DropReward(Clone)\nwait 0.5\nscreen");
                Assert.Contains(GoldDrop, after);
                Assert.Contains("GoldText \"" + (gold + 10) + "\"", after);
                Assert.Contains("effect UICamera/BottomCanvas/Panel/Currency/CurrencyImage/Effect_UI_JinBi_HuoDe", after);
                Assert.DoesNotContain("DropReward(Clone)/Icon", after);
                // The first PropButton click opens the panel, and the second click below closes
                // it, so RewardInfo no longer shows.
                string open = battle.Run("click PropButton\nscreen");
                // Level 1's drop holds no box, so the basic chest count is 0, and its 10 gold
                // shows on the Gold line.
                Assert.Contains("RewardInfo/Primary \"初级宝箱×0\"", open);
                Assert.Contains("RewardInfo/Gold \"钻石×10\"", open);
                Assert.DoesNotContain("RewardInfo", battle.Run("click PropButton\nscreen"));
            }
        }

        [Fact]
        public void RunEndAsksFavouriteThenShowsFinalPanel()
        {
            // screens[1] is taken when the hearts run out; Yes is clicked before screens[2].
            string[] screens = Screens(HostRun.Run(ToTheEnd + "screen\nclick Yes\nscreen"));
            Assert.Contains("FavoritePanel(Clone)/Yes", screens[1]);
            Assert.DoesNotContain("FinalPanel", screens[1]);
            // ScoreText is zero-padded, so the leading zeros are dropped before it is compared
            // with the final panel's score: "0000130" gives "130", and "0000000" still gives "0"
            // because \d+ needs one digit.
            string score = Regex.Match(screens[1], "ScoreText \"0*(\\d+)\"").Groups[1].Value;

            Assert.DoesNotContain("FavoritePanel", screens[2]);
            Assert.Matches("FinalPanel\\(Clone\\)/Result \"成绩 \\d+关 \\d+波\"", screens[2]);
            Assert.Contains("FinalPanel(Clone)/Score \"" + score + "\"", screens[2]);
            Assert.Contains("effect ParticleSystemObject/VictoryEffect(Clone)", screens[2]);
            // The bottom HUD panel must be gone from the screen once the final panel shows.
            Assert.DoesNotContain("[screen] UICamera/BottomCanvas/Panel/", screens[2]);
            // Answering Yes saves 1 under the favourite key.
            Assert.Contains("GemBattleFavorite=1", Prefs());
        }

        [Fact]
        public void FinalPanelBackButtonLeavesForTheMainMenu()
        {
            // The prefs given to the run already set the favourite key to 1, so the end of the run
            // goes straight to the final panel.
            string[] screens = Screens(HostRun.Run(ToTheEnd + "screen\nclick FinalPanel(Clone)/BackBtn\nscreen",
                "GemBattleGuide=1\nGemBattleFavorite=1"));
            Assert.Contains("FinalPanel(Clone)/BackBtn", screens[1]);
            // The back button loads MainManuScene, and the next screen shows no battle UI at all.
            Assert.Contains("MainManuScene", screens[1]);
            Assert.DoesNotContain("[screen]", screens[2]);
        }

        /// <summary>
        /// The favourite panel asks while the key is 0; its answer is kept, so the next run goes
        /// straight to the final panel.
        /// </summary>
        [Fact]
        public void FavouriteAnswerIsKeptAndTheNextRunSkipsIt()
        {
            // Answering No saves 2, which also counts as answered.
            HostRun.Run(ToTheEnd + "click No");
            Assert.Contains("GemBattleFavorite=2", Prefs());

            // Running in the same HostRun.Dir reads the saved 2 back, so no favourite prompt
            // appears.
            string output = HostRun.Run(ToTheEnd + "screen", null, HostRun.Dir);
            Assert.DoesNotContain("FavoritePanel", output);
            Assert.Contains("FinalPanel(Clone)/Result", output);
        }

        /// <summary>
        /// Nobody taps: the drop stays its five seconds (four or five one-second screens), then is
        /// picked up by itself.
        /// </summary>
        [Fact]
        public void UntappedDropIsPickedUpAfterItsAutoTime()
        {
            // Sixty one-second screens after the pick, with no taps.
            string[] screens = Screens(HostRun.Run(Start + Repeat("wait 1\nscreen\n", 60)));
            int first = System.Array.FindIndex(screens, s => s.Contains("DropReward(Clone)/Icon"));
            int last = System.Array.FindLastIndex(screens, s => s.Contains("DropReward(Clone)/Icon"));
            Assert.True(first > 0);
            // With one-second screens, a five-second drop is seen in 4 or 5 of them, depending on
            // where its start falls between two screens: one shown from 2.3 s to 7.3 s appears in
            // the screens at 3, 4, 5, 6 and 7.
            Assert.InRange(last - first + 1, 4, 5);
            // The last part that shows the icon also holds the log of the following wait, where
            // the automatic pickup writes the gold line after the icon.
            Assert.True(screens[last].IndexOf(GoldDrop) > screens[last].IndexOf("DropReward(Clone)/Icon"));
        }

        /// <summary>
        /// Box ids 1-3 go to the basic, medium and advanced chest counts; gold is counted as diamonds.
        /// </summary>
        [Fact]
        public void PropsPanelCountsBoxesBySlotAndGoldAsDiamonds()
        {
            GameObject root = new GameObject("Props");
            // On an inactive object Unity holds back Awake and OnEnable until activation, so the
            // panel only starts once its Text fields are wired.
            root.SetActive(false);
            try
            {
                root.AddComponent<AudioSourceManager>();
                EndlessDropManager drops = root.AddComponent<EndlessDropManager>();
                EndlessViewObtainedProps props = root.AddComponent<EndlessViewObtainedProps>();
                props.RewardInfoUI = new GameObject("RewardInfo");
                props.RewardInfoUI.transform.SetParent(root.transform);
                Text[] texts = new Text[4];
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i] = new GameObject("Text" + i).AddComponent<Text>();
                    texts[i].transform.SetParent(props.RewardInfoUI.transform);
                }
                props.PrimaryTreasure = texts[0];
                props.MiddleTreasure = texts[1];
                props.AdvancedTreasure = texts[2];
                props.Gold = texts[3];
                root.SetActive(true);
                // One 0.1 s step lets the components' start code run before drops are added.
                StandIn.Step(0.1f);

                // Each row is type, id and count. Box id 1 gives 2, id 2 gives 4, id 3 gives 1 + 2
                // = 3, and gold gives 10 + 5 = 15.
                int[,] rows = { { (int)CURRENCY.Box, 1, 2 }, { (int)CURRENCY.Gold, 0, 10 }, { (int)CURRENCY.Box, 3, 1 }, { (int)CURRENCY.Box, 2, 4 }, { (int)CURRENCY.Box, 3, 2 }, { (int)CURRENCY.Gold, 0, 5 } };
                for (int i = 0; i < rows.GetLength(0); i++)
                {
                    drops.GetAllObtainedDrop().Add(new EndlessDrop { Reward = new reward { type = (CURRENCY)rows[i, 0], id = rows[i, 1], count = rows[i, 2] } });
                }
                props.OnClick();
                Assert.Equal("初级宝箱×2", props.PrimaryTreasure.text);
                Assert.Equal("中级宝箱×4", props.MiddleTreasure.text);
                Assert.Equal("高级宝箱×3", props.AdvancedTreasure.text);
                Assert.Equal("钻石×15", props.Gold.text);
            }
            finally
            {
                // Destroyed at once, because no frame is stepped after the test.
                Object.DestroyImmediate(root);
            }
        }

        /// <summary>
        /// The settlement's list, when called: one icon for a gold drop whatever its count, one a
        /// piece for a box, each with its background.
        /// </summary>
        [Fact]
        public void SettlementListShowsOneIconForGoldAndOneAPieceForBoxes()
        {
            // RectTransforms on the root and the grid let the GridLayoutGroup lay out the items.
            GameObject root = new GameObject("PropList", typeof(RectTransform));
            root.SetActive(false);
            try
            {
                root.AddComponent<AudioSourceManager>();
                EndlessDropManager drops = root.AddComponent<EndlessDropManager>();
                EndlessSettlementPropList list = root.AddComponent<EndlessSettlementPropList>();
                list.Grid = new GameObject("Grid", typeof(RectTransform));
                list.Grid.transform.SetParent(root.transform);
                list.Grid.AddComponent<GridLayoutGroup>();
                // Each item built from the prefab gets an EndlessPropIcon with Icon and Bg images
                // as children, which the check below reads.
                list.ItemPrefab = StandIn.Prefab(null, go =>
                {
                    EndlessPropIcon icon = go.AddComponent<EndlessPropIcon>();
                    icon.Icon = new GameObject("Icon").AddComponent<Image>();
                    icon.Bg = new GameObject("Bg").AddComponent<Image>();
                    icon.Icon.transform.SetParent(go.transform);
                    icon.Bg.transform.SetParent(go.transform);
                });
                drops.GetAllObtainedDrop().Add(new EndlessDrop { Reward = new reward { type = CURRENCY.Gold, id = 0, count = 10 } });
                drops.GetAllObtainedDrop().Add(new EndlessDrop { Reward = new reward { type = CURRENCY.Box, id = 2, count = 3 } });
                root.SetActive(true);

                // The 30 steps of 0.05 s (1.5 s) give the list time to fill, in case the items
                // appear over time.
                list.RefreshList();
                for (int i = 0; i < 30; i++)
                {
                    StandIn.Step(0.05f);
                }
                StringBuilder shown = new StringBuilder();
                foreach (EndlessPropIcon icon in list.Grid.GetComponentsInChildren<EndlessPropIcon>())
                {
                    shown.Append(icon.Icon.sprite.name + " " + icon.Bg.sprite.name + ";");
                }
                // The gold drop of count 10 gives one UI/Props/1 icon, and the box id 2 with count
                // 3 gives three UI/Props/2_2 icons, each with the matching Di background.
                Assert.Equal("UI/Props/1 UI/Props/Di/1;" + Repeat("UI/Props/2_2 UI/Props/Di/2_2;", 3), shown.ToString());
            }
            finally
            {
                Object.DestroyImmediate(root);
            }
        }
    }
}
