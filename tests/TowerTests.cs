/*
 * Tests tower buying, merging, moving, swapping and attacking. The early tests go through the host
 * with typed scripts and read the printed board. The later ones load the battle scene in this
 * process through InBattle, place towers directly and call the game's methods. Run feeds each
 * script line to Player.Run with Console redirected and returns what those lines printed. Board
 * lines read "cell x,y <State> Name LevelN"; rows 2 and 3 are the attack rows whose towers fire,
 * and row 1 takes no move.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Utilities;
using Host;
using TeldeVio;
using TowerDefense.Affectors;
using TowerDefense.Agents;
using TowerDefense.Level;
using TowerDefense.Nodes;
using TowerDefense.Towers;
using TowerDefense.Towers.Projectiles;
using TowerDefense.UI.HUD;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// Towers. What the player reaches runs through the host with typed commands; the
    /// feature towers, which nothing in the game hands out, and the calls without a caller run the
    /// battle scene in this process and are called as the game would call them.
    /// </summary>
    public class TowerTests
    {
        /// <summary>
        /// Waits out the countdown and opens the GM panel with one Gold press. The panel stays open
        /// for the tower buttons that follow, and each script closes it.
        /// </summary>
        private const string Start = "wait 8\nclick GMButton\nclick Gold\n";
        /// <summary>
        /// Any of the three gem names a buy may roll.
        /// </summary>
        private const string Gems = "(GrowUpTower|CopyCatTower|BlinkTower)";
        /// <summary>
        /// Matches a damage number on the main UI, plain or crit, such as BloodText(Clone) "-12" or
        /// BloodCrit(Clone) "Crt!-95".
        /// </summary>
        private const string Blood = "MainUI/Blood(Text|Crit)\\(Clone\\) \"(Crt!)?-\\d+\"";

        /// <summary>
        /// Output after the given screen command: index 0 is the lead-in before any screen, and
        /// Part(output, 1) runs from the first screen to the second.
        /// </summary>
        private static string Part(string output, int screen)
        {
            return output.Split("> screen")[screen];
        }

        /// <summary>
        /// Drags the five towers of row 0 to the same columns of the given row; ToRow(2) sends cell
        /// 0,0 to 0,2, and so on up to 4,0 to 4,2.
        /// </summary>
        private static string ToRow(int row)
        {
            return string.Concat(Enumerable.Range(0, 5).Select(x => "drag cell " + x + ",0 cell " + x + "," + row + "\n"));
        }

        [Fact]
        public void BuyButtonBuysAGemOntoAFreeCell()
        {
            // One buy at 100 leaves 200 gold, fills cell 0,0 with a level-0 gem and marks the next
            // cell as waiting. The next price, 110, shows with its new description.
            string output = HostRun.Run("wait 8\nclick TowerBuyBtn\nscreen");
            Assert.Matches("cell 0,0 <Filled> " + Gems + " Level0\n", output);
            Assert.Contains("cell 0,1 <WaitBuy>\n", output);
            Assert.Contains("cell 0,2 <Empty>\n", output);
            Assert.Contains("GoldText \"200\"", output);
            Assert.Contains("cashText \"110\"", output);
            Assert.Contains("Desc \"购买1级宝石\"", output);
            Assert.Matches("effect (Fire|Water|Wood)AppearEffect", output);
        }

        [Fact]
        public void BuyButtonGreysOutWithoutGoldAndComesBack()
        {
            // Splitting on the buy click gives each click its own text. clicks[3], the third buy,
            // comes after the gold ran short and plays UIDisable. clicks[4] comes after the GM
            // gold; it plays UI and fills cell 2,0.
            string[] clicks = HostRun.Run("wait 8\n" + Repeat("click TowerBuyBtn\n", 3) +
                "click GMButton\nclick Gold\nclick Close\nclick TowerBuyBtn\nscreen").Split("> click TowerBuyBtn");
            Assert.Contains("play UIDisable", clicks[3]);
            Assert.Matches("play UI\n", clicks[4]);
            Assert.Matches("cell 2,0 <Filled> " + Gems, clicks[4]);
            Assert.Contains("GoldText \"970\"", clicks[4]);
        }

        [Fact]
        public void TowersOfOneNameAndLevelMergeIntoTheNextLevel()
        {
            // Two Blinks merged in random mode give a level-1 gem of any name and leave 0,0
            // waiting for a buy. After MergeMode switches to directed, the merge at 2,0 keeps the
            // name BlinkTower.
            string output = HostRun.Run(Start + "click Blink\nclick Blink\nclick Close\ndrag cell 0,0 cell 1,0\nscreen\n" +
                "click GMButton\nclick MergeMode\nclick Blink\nclick Blink\nclick Close\ndrag cell 0,0 cell 2,0\nscreen");
            Assert.Contains("cell 0,0 <WaitBuy>\n", Part(output, 1));
            Assert.Matches("cell 1,0 <Filled> " + Gems + " Level1\n", Part(output, 1));
            Assert.Matches("effect " + Gems + "\\(Clone\\)/Level1/Upgrade", Part(output, 1));
            Assert.Contains("Desc \"购买2级宝石\"", Part(output, 1));
            Assert.Matches("cell 2,0 <Filled> BlinkTower Level[12]\n", Part(output, 2));
        }

        [Fact]
        public void TowerMovesFreeToAnEmptyAttackCell()
        {
            // Moving to an attack cell is free: gold stays at 200 and the entrance effect of the
            // gem's element plays.
            string output = HostRun.Run("wait 8\nclick TowerBuyBtn\ndrag cell 0,0 cell 3,3\nscreen");
            Assert.Contains("cell 0,0 <WaitBuy>\n", output);
            Assert.Matches("cell 3,3 <Filled> " + Gems + " Level0\n", output);
            Assert.Contains("GoldText \"200\"", output);
            Assert.Matches("effect Effect_Elf_(Huo|Shui|Mu)_DengChang", output);
        }

        [Fact]
        public void AttackTowersSwapPlaces()
        {
            // Blink goes to 0,2 and GrowUp to 1,3; dragging one attack tower onto the other swaps
            // them.
            string output = HostRun.Run(Start + "click Blink\nclick GrowUp\nclick Close\n" +
                "drag cell 0,0 cell 0,2\ndrag cell 1,0 cell 1,3\ndrag cell 0,2 cell 1,3\nscreen");
            Assert.Contains("cell 0,2 <Filled> GrowUpTower Level0\n", output);
            Assert.Contains("cell 1,3 <Filled> BlinkTower Level0\n", output);
        }

        // Fire (hitscan), water (homing) and wood (ballistic) gems fire on the model's animation event.
        [Fact]
        public void AttackTowersFireAndShowTheirDamage()
        {
            // Five mixed gems fill attack row 2. Within 15 s a damage number appears, and by the
            // last screen the boss HP is below full.
            string output = HostRun.Run(Start + "click GrowUp\nclick CopyCat\nclick Blink\nclick GrowUp\nclick CopyCat\nclick Close\n" +
                ToRow(2) + "click Card0\nclick SelectBtn\n" + Repeat("wait 0.5\nscreen\n", 30));
            Assert.Matches(Blood, output);
            Assert.DoesNotContain("HP：300/300", Part(output, 30));
        }

        [Fact]
        public void OnlyTowersOfTheSameNameAndLevelMerge()
        {
            // Trace: Blinks at 0,0 and 1,0 merge into level 1 at 1,0, and GrowUp sits at 2,0. The
            // new Blink takes the freed 0,0. GrowUp dropped on it changes nothing (different
            // name), and Blink level 0 dropped on Blink level 1 changes nothing (different level).
            string output = HostRun.Run(Start + "click MergeMode\nclick Blink\nclick Blink\nclick GrowUp\nclick Close\ndrag cell 0,0 cell 1,0\n" +
                "click GMButton\nclick Blink\nclick Close\ndrag cell 2,0 cell 0,0\ndrag cell 0,0 cell 1,0\nscreen");
            Assert.Contains("cell 0,0 <Filled> BlinkTower Level0\n", output);
            Assert.Contains("cell 1,0 <Filled> BlinkTower Level1\n", output);
            Assert.Contains("cell 2,0 <Filled> GrowUpTower Level0\n", output);
        }

        [Fact]
        public void BuyButtonStopsAtTwentyTowers()
        {
            // The Gold presses and twenty Blinks fill the board to twenty towers, so the first buy
            // click disables. The merge frees 0,0, so the second click plays UI and fills it.
            string[] clicks = HostRun.Run(Start + Repeat("click Gold\n", 3) + Repeat("click Blink\n", 20) +
                "click Close\nclick TowerBuyBtn\ndrag cell 0,0 cell 1,0\nclick TowerBuyBtn\nscreen").Split("> click TowerBuyBtn");
            Assert.Contains("play UIDisable", clicks[1]);
            Assert.Matches("play UI\n", clicks[2]);
            Assert.Matches("cell 0,0 <Filled> " + Gems, clicks[2]);
        }

        [Fact]
        public void OnlyTheAttackRowsTakeAMoveAndFire()
        {
            // Five GrowUps fill row 0. The drag to 4,1 is refused: the tower stays at 0,0 and 4,1
            // still waits for a buy. Nothing fires for 6 s; once ToRow(3) moves the row to the
            // attack row, damage numbers appear.
            string output = HostRun.Run(Start + Repeat("click GrowUp\n", 5) + "click Close\ndrag cell 0,0 cell 4,1\n" +
                "click Card0\nclick SelectBtn\n" + Repeat("wait 0.5\nscreen\n", 12) + ToRow(3) + Repeat("wait 0.5\nscreen\n", 12));
            Assert.Contains("cell 0,0 <Filled> GrowUpTower Level0\n", Part(output, 1));
            Assert.Contains("cell 4,1 <WaitBuy>\n", Part(output, 1));
            Assert.DoesNotMatch(Blood, string.Concat(Enumerable.Range(1, 12).Select(i => Part(output, i))));
            Assert.Contains("cell 4,3 <Filled> GrowUpTower Level0\n", Part(output, 13));
            Assert.Matches(Blood, output.Substring(output.IndexOf("cell 4,0 cell 4,3")));
        }

        // ---- in this process ----

        private static string Run(string script)
        {
            // Captures only what these lines print, then gives Console back for the test's own
            // output.
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            Array.ForEach(script.Split('\n'), line => Player.Run(line));
            Console.SetOut(console);
            return output.ToString();
        }

        // The battle started as the host starts it (tutorial done, 1300 gold, the level waiting for
        // its buff card); then the scene and the event bus are emptied.
        private static void InBattle(Action test)
        {
            // Scenes are registered before the first load, and IsNewbie is turned off so the
            // battle skips the tutorial. In finally, loading Empty and resetting the event bus
            // keep this battle's listeners from firing in the next test.
            Scenes.Register();
            bool newbie = GameConfig.IsNewbie;
            GameConfig.IsNewbie = false;
            try
            {
                StandIn.LoadScene(Scenes.First);
                Run(Start + "click Close");
                test();
            }
            finally
            {
                StandIn.LoadScene("Empty");
                HostRun.ResetEvents();
                GameConfig.IsNewbie = newbie;
            }
        }

        /// <summary>
        /// The first feature tower of the given kind in the level's library, or null if none
        /// matches.
        /// </summary>
        private static Tower Library(EFeatureTower feature)
        {
            return EndlessLevelManager.instance.TowerLibrary.Find(t => t.towerFeature == feature);
        }

        private static Tower Gem(string name)
        {
            return EndlessRandomTower.instance.getTowerByName(name);
        }

        // As the buy button and the buffs place towers: the first free cell at the price, or a given cell free.
        private static void Place(Tower tower, int x = -1, int y = -1)
        {
            EndlessRandomTower.instance.RandomPlaceTower(tower, 0, -1, x, y);
        }

        private static Tower At(int x, int y)
        {
            return EndlessGameUI.instance.FindTowerWithGridIdx(x, y);
        }

        private static Vector2 Cell(int x, int y)
        {
            // Screen position of a cell's centre under the scene camera, for mouse drags; the
            // footprint is 1 by 1.
            return GameObject.Find("SceneCamera3D").GetComponent<Camera>().WorldToScreenPoint(EndlessLevelManager.instance.SelfPlacementArea.GridToWorld(new IntVector2(x, y), new IntVector2(1, 1)));
        }

        [Fact]
        public void DraggedTowerShowsItsGhostAndLightsTheCells()
        {
            // Two Blinks sit at 0,0 and 1,0. Pressing on 0,0 and moving to the empty 1,2 shows the
            // ghost, marks the cell as placeable with the wood shadow, and lists 0,0 as Filled
            // with no tower. Over 1,0, same name and level, the cell shows CanPlace. Releasing
            // there merges the two into level 1 at 1,0 and frees 0,0.
            InBattle(() =>
            {
                Place(Gem("BlinkTower"));
                Place(Gem("BlinkTower"));
                StandIn.SetMousePosition(Cell(0, 0));
                StandIn.MouseButtonDown(0);
                Run("wait 0.1");
                StandIn.SetMousePosition(Cell(1, 2));
                string board = Run("wait 0.1\nscreen");
                Assert.Contains("ghost BlinkTowerGhost(Clone) at 10,25", board);
                Assert.Contains("cell 1,2 <Empty> <CanPlace> <TowerShadow:Wood>\n", board);
                Assert.Contains("cell 0,0 <Filled>\n", board);
                StandIn.SetMousePosition(Cell(1, 0));
                Assert.Contains("cell 1,0 <Filled> BlinkTower Level0 CanPlace\n", Run("wait 0.1\nscreen"));
                StandIn.MouseButtonUp(0);
                Run("wait 0.1");
                Assert.Equal(1, At(1, 0).currentLevel);
                Assert.Null(At(0, 0));
            });
        }

        [Fact]
        public void SkillTowerBurnsALaneOrBombsTheBattleAreaAndIsUsedUp()
        {
            InBattle(() =>
            {
                // Skill towers are dropped on a lane rather than a cell. Fire burns lane 2's line,
                // is used up and adds one to the skill-use count in GameConfig. The bomb on lane 4
                // plays the battle-area effect and is used up too.
                int casts = GameConfig.EndlessPortUseSkillTowerCount;
                Place(Library(EFeatureTower.Skill_Fire));
                Place(Library(EFeatureTower.Skill_Bomb));
                Assert.Contains("effect Lanes/Lane2/Line/Burn\n", Run("drag cell 0,0 lane 2\nscreen"));
                Assert.Null(At(0, 0));
                Assert.Equal(casts + 1, GameConfig.EndlessPortUseSkillTowerCount);
                Assert.Contains("effect WaveLines/BombEffect\n", Run("drag cell 1,0 lane 4\nscreen"));
                Assert.Null(At(1, 0));
            });
        }

        [Fact]
        public void CopyCatBecomesTheTowerItIsDroppedOn()
        {
            // CopyCat at 1,0 dropped on the Blink at 0,0 becomes a Blink, and the Blink stays
            // where it was.
            InBattle(() =>
            {
                Place(Gem("BlinkTower"));
                Place(Library(EFeatureTower.CopyCat));
                Run("drag cell 1,0 cell 0,0");
                Assert.Equal("BlinkTower", At(0, 0).towerName);
                Assert.Equal("BlinkTower", At(1, 0).towerName);
            });
        }

        [Fact]
        public void GrowUpTowerGrowsIntoAGemOneLevelUpAfterTenSeconds()
        {
            // The tower is still GrowUp at 9.5 s, and by 10.5 s it is a plain gem at level 1.
            InBattle(() =>
            {
                Place(Library(EFeatureTower.GrowUp));
                Run("wait 9.5");
                Assert.Equal(EFeatureTower.GrowUp, At(0, 0).towerFeature);
                Run("wait 1");
                Assert.Equal(EFeatureTower.NULL, At(0, 0).towerFeature);
                Assert.Equal(1, At(0, 0).currentLevel);
            });
        }

        [Fact]
        public void LightTowerRaisesItsRowNeighboursAttack()
        {
            // The light tower stands at 1,2 with Blinks on both sides (0,2 and 2,2) and one two
            // cells away (3,2). After a frame only the two neighbours have 0.1 attackRise.
            InBattle(() =>
            {
                Place(Library(EFeatureTower.LightTower), 1, 2);
                Place(Gem("BlinkTower"), 0, 2);
                Place(Gem("BlinkTower"), 2, 2);
                Place(Gem("BlinkTower"), 3, 2);
                Run("wait 0.1");
                Assert.Equal(new[] { 0.1f, 0.1f, 0f }, new[] { 0, 2, 3 }.Select(x => At(x, 2).currentTowerLevel.attackRise));
            });
        }

        [Fact]
        public void ShotsExpireAfterFiveSecondsOrPastTheLaneStart()
        {
            InBattle(() =>
            {
                // Two pooled Blink shells: the one moved to z = 114, past the lane start, goes
                // inactive within a frame; the other stays active until 5 s have passed.
                GameObject shell = Gem("BlinkTower").GetComponentInChildren<AttackAffector>(true).projectile;
                GameObject kept = Poolable.TryGetPoolable(shell);
                GameObject gone = Poolable.TryGetPoolable(shell);
                gone.transform.position = new Vector3(0f, 0f, 114f);
                Run("wait 0.1");
                Assert.False(gone.activeSelf);
                Assert.True(kept.activeSelf);
                Run("wait 5");
                Assert.False(kept.activeSelf);
            });
        }

        [Fact]
        public void DestroyedRowsSwitchTheLaneBaseAndEndTheGame()
        {
            // The first DestroyTowerGrid(0) destroys cell 0,3, removes its tower and links lane
            // 0's start to SecondBase. The second call sets GameOver, and 1.5 s later 0,2 shows as
            // destroyed along with an end panel.
            InBattle(() =>
            {
                Place(Gem("BlinkTower"), 0, 3);
                EndlessGameUI.instance.DestroyTowerGrid(0);
                Assert.Contains("cell 0,3 <Destroyed>\n", Run("screen"));
                Assert.Null(At(0, 3));
                Assert.Equal("SecondBase", EndlessLevelManager.instance.StartingNodeList[0].GetComponent<FixedNodeSelector>().linkedNodes[0].name);
                EndlessGameUI.instance.DestroyTowerGrid(0);
                Assert.Equal(EndlessGameUI.State.GameOver, EndlessGameUI.instance.state);
                string board = Run("wait 1.5\nscreen");
                Assert.Contains("cell 0,2 <Destroyed>\n", board);
                Assert.Matches("(FavoritePanel|FinalPanel)\\(Clone\\)", board);
            });
        }

        [Fact]
        public void SelectedTowerUpgradesAndSells()
        {
            // The drag onto 0,1 leaves the tower at 0,0 and selects it. The upgrade costs 100 and
            // raises it to level 1, and selling it gives back the same 100.
            InBattle(() =>
            {
                Place(Gem("BlinkTower"));
                Run("drag cell 0,0 cell 0,1");
                Core.Economy.Currency gold = EndlessLevelManager.instance.Currency;
                int before = gold.currentCurrency;
                EndlessGameUI.instance.UpgradeSelectedTower();
                Assert.Equal(1, At(0, 0).currentLevel);
                Assert.Equal(before - 100, gold.currentCurrency);
                Run("drag cell 0,0 cell 0,1");
                EndlessGameUI.instance.SellSelectedTower();
                Run("wait 0.1");
                Assert.Null(At(0, 0));
                Assert.Equal(before, gold.currentCurrency);
            });
        }

        [Fact]
        public void SwapsOnlyBetweenAttackingGemTowers()
        {
            // None of the three drags moves a tower. Two row-0 gems do not swap, a row-0 gem does
            // not swap with an attack gem, and an attack gem does not swap with the light tower.
            InBattle(() =>
            {
                Place(Gem("GrowUpTower"), 1, 0);
                Place(Gem("CopyCatTower"), 2, 0);
                Place(Gem("BlinkTower"), 0, 2);
                Place(Library(EFeatureTower.LightTower), 3, 2);
                Run("drag cell 1,0 cell 2,0\ndrag cell 1,0 cell 0,2\ndrag cell 0,2 cell 3,2");
                Assert.Equal("GrowUpTower CopyCatTower BlinkTower LightTower", string.Join(" ", At(1, 0).towerName, At(2, 0).towerName, At(0, 2).towerName, At(3, 2).towerName));
            });
        }

        [Fact]
        public void CritAndAttackBuffsAddUp()
        {
            InBattle(() =>
            {
                // The pick starts monsters coming; the loop polls for up to 100 waits of 0.2 s for
                // a live normal monster.
                Run("click Card0\nclick SelectBtn");
                Func<Agent, bool> monster = a => !a.isDead && a.AgentType == SpawnAgentType.Normal;
                for (int i = 0; i < 100 && !AgentInsManager.instance.agentList.Any(monster); i++)
                {
                    Run("wait 0.2");
                }
                // Every buff list is cleared first, so only the six rows below count.
                TeldeVio.EndlessBuffManager buffs = TeldeVio.EndlessBuffManager.instance;
                buffs.BuffList.Clear();
                for (int type = 1; type <= 11; type++)
                {
                    buffs.GetBuffInstanceByType((EndlessBuffEffectType)type).BuffList.Clear();
                }
                // Type, values, target: attack +20 % +5 for all, the same for fire, +100 % +100 for water;
                // crit always; crit damage +0.5 twice. (20 + 40 % + 10) x (1 + 0.5 + 0.5 + 0.5) = 95.
                float[][] rows = { new[] { 1f, 20, 5, 1, 0 }, new[] { 1f, 20, 5, 2, 1 }, new[] { 1f, 100, 100, 2, 2 },
                    new[] { 5f, 1, 0, 1, 0 }, new[] { 6f, 0.5f, 0, 1, 0 }, new[] { 6f, 0.5f, 0, 1, 0 } };
                foreach (float[] row in rows)
                {
                    buffs.AddBuff(new EndlessBuffConfig(new endless_buff
                    {
                        buff_effect = new List<float> { row[0], row[1], row[2] },
                        target_type = new List<int> { (int)row[3], (int)row[4] },
                        life_cycle = new List<int> { 3, 0 },
                    }));
                }
                // A GrowUp shell, given the GrowUp gem as its tower, hits the first live monster
                // once; with crit forced, the popup is a crit.
                BallisticAttack shot = Poolable.TryGetPoolable<BallisticAttack>(Gem("GrowUpTower").GetComponentInChildren<AttackAffector>(true).projectile);
                shot.TowerPtr = Gem("GrowUpTower");
                shot.DealDamage(AgentInsManager.instance.agentList.First(monster), shot.attributeId);
                Assert.Contains("MainUI/BloodCrit(Clone) \"Crt!-95\"", Run("screen"));
            });
        }
    }
}
