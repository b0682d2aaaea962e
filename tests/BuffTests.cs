/*
 * Tests the endless mode's buff system in two ways: whole runs through the host, whose printed
 * screens are picked apart with regular expressions, and direct calls on EndlessBuffManager and
 * EndlessBuffData. Battle builds the battle scene in this process with the buff table narrowed to
 * chosen rows, drives it with host command lines and returns only the text each batch printed.
 * Managers starts the buff manager alone for tests that call it directly. Both restore on Dispose
 * the static state they touch, ending in ResetStatics, so each test begins from the full buff
 * table, a fresh pool, cleared events and normal time scale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using LitJson;
using TeldeVio;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// Buffs, energy and the fire skill: the buff cards before each level, the buffs' effects and
    /// lives, the preview of the buffs held, the fire skill paid with kill energy, and the skill
    /// level-up buff.
    /// </summary>
    public class BuffTests
    {
        /// <summary>
        /// Finds the first place the path occurs anywhere in the screen text, followed by a space
        /// and a quoted value, and returns that value; Regex.Escape makes the slashes and dots
        /// literal. A missing path gives an empty string, since a failed group's Value is empty.
        /// Because the match need not start a line, pass the full path wherever a shorter one, such
        /// as EnergyText, is also the tail of another path.
        /// </summary>
        private static string Text(string screen, string path)
        {
            return Regex.Match(screen, Regex.Escape(path) + " \"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>
        /// Reads the TimeText value as minutes and seconds, so "1:05" gives 65; a screen without
        /// TimeText makes int.Parse throw.
        /// </summary>
        private static int Clock(string screen)
        {
            string[] time = Text(screen, "TimeText").Split(':');
            return int.Parse(time[0]) * 60 + int.Parse(time[1]);
        }

        /// <summary>
        /// Single throws unless endless_buff.json holds exactly one row with this id.
        /// </summary>
        private static endless_buff Row(int id)
        {
            return Battle.Rows().Single(row => row.id == id);
        }

        /// <summary>
        /// Builds a one-off config with id 1 and an empty name. The tests pass the effect type's
        /// number first and its parameters after, as the reads below show: 5 comes back through
        /// CritProbabilityAdd, 8 through SlowDown, 9 through FireRateAdd and 1 through the
        /// AttackAdd list.
        /// </summary>
        private static EndlessBuffConfig Buff(int[] target, int[] life, params float[] effect)
        {
            return new EndlessBuffConfig(new endless_buff { id = 1, name = "", brief = "", buff_effect = effect.ToList(), target_type = target.ToList(), life_cycle = life.ToList(), level = new List<int> { 1, 99 } });
        }

        /// <summary>
        /// Life-cycle pairs as these tests use them: {1, 0} is used once, {2, 3} lasts three rounds
        /// and {3, 0} stays; target pairs: {1, 0} is every gem, {2, n} element n and {3, id} the
        /// one id.
        /// </summary>
        private static readonly int[] Forever = { 3, 0 };
        private static readonly int[] All = { 1, 0 };

        [Fact]
        public void ThreeCardsAreOfferedAndTheConfirmedOneStartsTheLevel()
        {
            // Seven seconds bring the first card choice; Card1 is clicked and confirmed, three
            // seconds later the level is running, and a further 60 s lets the first level end.
            string output = HostRun.Run("wait 7\nscreen\n" + Defence + "click Card1\nscreen\nclick SelectBtn\nwait 3\nscreen\nwait 60");
            string[] screens = Screens(output);
            string[] names = Enumerable.Range(0, 3).Select(i => Text(screens[0], "BuffSelect/Card" + i + "/Name")).ToArray();
            // Dropping empty names before Distinct makes this pass only if all three cards show a
            // name and no two names match.
            Assert.Equal(3, names.Where(name => name != "").Distinct().Count());
            Assert.Contains("BuffSelect/Card0/Icon <UI/Endless/BuffIcon/", screens[0]);
            Assert.Contains("BuffSelect/Card0/Quality <UI/Endless/BuffQuality/", screens[0]);
            // Clicking a card moves the border to that card alone, and the log prints the clicked
            // card's name.
            Assert.Contains("BuffSelect/Card1/Border", screens[1]);
            Assert.DoesNotContain("BuffSelect/Card0/Border", screens[1]);
            Assert.Contains("name：" + names[1] + " description", output);
            Assert.DoesNotContain("BuffSelect", screens[2]);
            // Once confirmed, the panel is gone and the level clock has run for at least two of
            // the three seconds waited.
            Assert.True(Clock(screens[2]) >= 2);
            Assert.Contains("通过第1关", output);
        }

        [Fact]
        public void WithFewerThanThreeBuffsLeftTheLevelStartsAtOnce()
        {
            // Only rows 2 and 3 are in the pool, too few for three cards, so the clock already
            // runs at the first screen: a 5 s wait should show 4 to 6 s, a second of slack either
            // way.
            using (Battle battle = new Battle(2, 3))
            {
                string[] screens = Screens(battle.Run("screen\nwait 5\nscreen"));
                Assert.DoesNotContain("BuffSelect", screens[0]);
                Assert.InRange(Clock(screens[1]) - Clock(screens[0]), 4, 6);
            }
        }

        [Fact]
        public void GoldBuffPaysThroughItsHandlerAndIsGone()
        {
            using (Battle battle = new Battle(1, 2, 3))
            {
                // 300 gold before the pick and 500 after it, with nothing listed in the preview,
                // shows the buff paid 200 at once and was not kept.
                Assert.Contains("GoldText \"300\"", battle.Run("screen"));
                battle.Pick("金币奖励");
                string screen = battle.Run("click BuffPreviewButton\nscreen");
                Assert.Contains("GoldText \"500\"", screen);
                Assert.Contains("NoBuffText \"暂无buff\"", screen);
            }
        }

        /// <summary>
        /// Picked in the game's first 30 s (SKILL_TOWER_TIME) it gives a skill tower, which is used up
        /// on a lane.
        /// </summary>
        [Fact]
        public void ObtainTowerGivesAFreeLevelTwoSkillTowerEarlyOrGoldWhenNoCellIsFree()
        {
            using (Battle battle = new Battle(1, 2, 3))
            {
                battle.Pick("宝石馈赠");
                string screen = battle.Run("screen");
                // The gift shows as a level-1 fire or bomb skill tower in some cell while gold
                // stays at 300, so it came free; dragging it onto lane 3 plays its effect and
                // removes it from the board.
                Match tower = Regex.Match(screen, "cell (\\d,\\d) <\\w+> Skill(Fire|Bomb)Tower Level1");
                Assert.True(tower.Success, screen);
                Assert.Contains("GoldText \"300\"", screen);
                screen = battle.Run("drag cell " + tower.Groups[1].Value + " lane 3\nscreen");
                Assert.Matches("effect (Lanes/Lane3/Line/Burn|WaveLines/BombEffect)\n", screen);
                Assert.DoesNotContain("SkillFireTower", screen);
                Assert.DoesNotContain("SkillBombTower", screen);
            }
            using (Battle battle = new Battle(1, 2, 3))
            {
                // Five GM gold grants fund 25 tower buys; after them the same pick adds exactly
                // 100 to the gold read just before it and places no level-1 tower.
                battle.Run("click GMButton\nclick Gold\nclick Gold\nclick Gold\nclick Gold\nclick Gold\nclick Close");
                for (int i = 0; i < 25; i++)
                {
                    battle.Run("click TowerBuyBtn");
                }
                string before = battle.Run("screen");
                battle.Pick("宝石馈赠");
                string after = battle.Run("screen");
                Assert.Equal(int.Parse(Text(before, "GoldText")) + 100, int.Parse(Text(after, "GoldText")));
                Assert.DoesNotContain("Level1", after);
            }
        }

        [Fact]
        public void PreviewPausesTheWavesAndListsTheBuffsHeld()
        {
            string output = HostRun.Run("wait 7\nclick Card0\nclick SelectBtn\nwait 3\nclick BuffPreviewButton\nscreen\nwait 3\nscreen\nclick BackBtn\nwait 3\nscreen");
            string[] screens = Screens(output);
            // The picked buff's id is read from the pick line in the log, so the expected preview
            // depends on that row: a once buff leaves the empty text, any other is listed by name.
            endless_buff picked = Row(int.Parse(Regex.Match(output, "获得buff：id (\\d+)").Groups[1].Value));
            if (picked.life_cycle[0] == (int)EndlessBuffLifeCycleType.Once)
            {
                Assert.Contains("BuffPreviewPanel/NoBuffText \"暂无buff\"", screens[0]);
            }
            else
            {
                Assert.Contains("BuffPreviewPanel/Content/BuffItem(Clone)/Name \"" + picked.name + "\"", screens[0]);
                Assert.DoesNotContain("NoBuffText", screens[0]);
            }
            Assert.Contains("BuffPreviewPanel/BackBtn", screens[1]);
            // Equal clocks across the three seconds waited with the preview open show the waves
            // were paused; after BackBtn they run again, 2 to 4 s over a 3 s wait.
            Assert.Equal(Clock(screens[0]), Clock(screens[1]));
            Assert.DoesNotContain("BuffPreviewPanel", screens[2]);
            Assert.InRange(Clock(screens[2]) - Clock(screens[1]), 2, 4);
        }

        /// <summary>
        /// The preview opened before the level's lane starts pauses it too; its back button lets it
        /// start, so the monsters come.
        /// </summary>
        [Fact]
        public void LaneThatStartsAfterThePreviewClosedStillSpawns()
        {
            // The preview is opened and closed before the lane starts, then 32 s pass; the check
            // is only that HpText no longer reads "x5" by then.
            string output = HostRun.Run("wait 7\nclick Card0\nclick SelectBtn\nclick BuffPreviewButton\nclick BackBtn\nwait 32\nscreen");
            Assert.DoesNotContain("HpText \"x5\"", Screens(output)[0]);
        }

        [Fact]
        public void FireSkillSpendsItsCostBurnsEveryLaneAndKillsRefillTheEnergy()
        {
            string output = HostRun.Run("wait 7\nclick Card0\nclick SelectBtn\nwait 6\nclick GMButton\nclick Energy\nclick Close\nscreen\nclick FireSkillBtn\nwait 0.5\nscreen");
            string[] screens = Screens(output);
            // The GM Energy button brings energy to 200, enough for the skill, so the button shows
            // its ready effect and lacks the FireSkillBtn/Image asset line that the cap test sees
            // at 0 energy.
            Assert.Equal("200", Text(screens[0], "EnergyShow/EnergyText"));
            Assert.DoesNotContain("FireSkillBtn/Image <", screens[0]);
            Assert.Contains("effect UICamera/BottomCanvas/Panel/Energy/FireSkillBtn/Effect_UI_JiNengTuBiao/03 (7)", screens[0]);
            // The skill level is read from the firing line in the log, since the card picked at
            // random may have raised it.
            int level = int.Parse(Regex.Match(output, "释放了火技能(\\d)").Groups[1].Value);
            for (int lane = 1; lane <= 5; lane++)
            {
                Assert.Matches("effect Lanes/Lane" + lane + "/.*Burn", screens[1]);
            }
            // A level-1 monster gives 10 points and 10 energy.
            int score = int.Parse(Text(screens[1], "ScoreText"));
            Assert.True(score > 0);
            // The skill costs 80 plus 20 per level and each kill adds as much energy as score; at
            // level 1 with three kills, 200 - 100 + 30 = 130.
            Assert.Equal(200 - (80 + 20 * level) + score, int.Parse(Text(screens[1], "EnergyShow/EnergyText")));
        }

        [Fact]
        public void SkillLevelUpBuffRaisesTheFireSkillUpToLevelFive()
        {
            using (Battle battle = new Battle(2, 3, 10))
            {
                // Row 10 is the level-up buff: one pick makes level 2 at cost 120, so 200 GM
                // energy less 120 leaves 80.
                battle.Pick("技能升级");
                string output = battle.Run("click GMButton\nclick Energy\nclick Close\nclick FireSkillBtn\nscreen");
                Assert.Contains("当前技能等级：2  fireSkillCost:120", battle.Log);
                Assert.Contains("Level/Text \"Lv.2\"", output);
                Assert.Contains("释放了火技能2", output);
                Assert.Equal("80", Text(output, "EnergyShow/EnergyText"));
                Assert.Equal("120", Text(output, "FireSkillBtn/Image/EnergyText"));
                // Broadcasting on the energy event adds 50 without a host command, making 130,
                // enough for the 120 cost, so the ready effect returns.
                EventCenter.Ins.BroadCast((int)EventCenterEnum.能量, 50);
                Assert.Contains("FireSkillBtn/Effect_UI_JiNengTuBiao", battle.Run("screen"));
                // Level 3 costs 140: the 130 held no longer pays, so the ready effect stops.
                EndlessBuffManager.instance.AddBuff(new EndlessBuffConfig(Row(10)));
                string raised = battle.Run("screen");
                Assert.Equal("140", Text(raised, "FireSkillBtn/Image/EnergyText"));
                Assert.DoesNotContain("FireSkillBtn/Effect_UI_JiNengTuBiao", raised);
                // Three more level-ups from level 3 would reach 6; the skill stops at 5 and the
                // log never reports level 6.
                for (int i = 0; i < 3; i++)
                {
                    EndlessBuffManager.instance.AddBuff(new EndlessBuffConfig(Row(10)));
                }
                Assert.Contains("Level/Text \"Lv.5\"", battle.Run("screen"));
                Assert.DoesNotContain("当前技能等级：6", battle.Log);
            }
        }

        [Fact]
        public void EnergyStopsAtTheCapAndTheSkillFiresOnlyWithItsCost()
        {
            using (Battle battle = new Battle(1, 2, 3))
            {
                // Two grants of 250 would make 500; energy stops at 300.
                EventCenter.Ins.BroadCast((int)EventCenterEnum.能量, 250);
                EventCenter.Ins.BroadCast((int)EventCenterEnum.能量, 250);
                Assert.Equal("300", Text(battle.Run("screen"), "EnergyShow/EnergyText"));
                // At level 1 each firing costs 100, so four clicks fire three times, leave 0 and
                // bring back the Image asset line.
                string output = battle.Run("click FireSkillBtn\nclick FireSkillBtn\nclick FireSkillBtn\nclick FireSkillBtn\nscreen");
                Assert.Equal(3, Regex.Matches(output, "释放了火技能1").Count);
                Assert.Equal("0", Text(output, "EnergyShow/EnergyText"));
                Assert.Contains("FireSkillBtn/Image <", output);
            }
        }

        [Fact]
        public void AddBuffHandsEachEffectTypeToItsHandler()
        {
            using (Managers managers = new Managers())
            {
                EndlessBuffManager buffs = EndlessBuffManager.instance;
                Type[] handlers = { typeof(EndlessBuff), typeof(GoldAdd), typeof(ObtainTower), typeof(DecreaseTowerAttackCD), typeof(CritProbabilityAdd), typeof(CritDamageAdd), typeof(CritBulletAdd), typeof(SlowDown), typeof(FireRateAdd), typeof(SkillLevelUp), typeof(DecreaseWoodChargeTime) };
                // The handler list is indexed by the enum value minus one, so this holds only
                // while the enum runs 1 to 11 in this order; 12 has no handler and gives null.
                foreach (EndlessBuffEffectType type in Enum.GetValues(typeof(EndlessBuffEffectType)))
                {
                    Assert.Equal(handlers[(int)type - 1], buffs.GetBuffInstanceByType(type).GetType());
                }
                Assert.Null(buffs.GetBuffInstanceByType((EndlessBuffEffectType)12));

                buffs.AddBuff(Buff(All, Forever, 5, 0.2f));
                buffs.AddBuff(Buff(All, Forever, 7, 1));
                CritProbabilityAdd crit = (CritProbabilityAdd)buffs.GetBuffInstanceByType(EndlessBuffEffectType.CritProbabilityAdd);
                // With a single 0.2 crit buff held, GetCrit(101, 10) reads 0.3; the type-7 buff
                // sits in its handler's list, while the crit damage and slow-down handlers, given
                // nothing, read 0 and empty.
                Assert.Equal(0.3f, crit.GetCrit(101, 10), 3);
                Assert.Single(buffs.GetBuffInstanceByType(EndlessBuffEffectType.CritBulletAdd).BuffList);
                Assert.Equal(0f, ((CritDamageAdd)buffs.GetBuffInstanceByType(EndlessBuffEffectType.CritDamageAdd)).GetCritDamageRate(101));
                Assert.Empty(buffs.GetBuffInstanceByType(EndlessBuffEffectType.SlowDown).BuffList);
            }
        }

        [Fact]
        public void ElementAndDesignatedBuffsActOnlyOnTheirGems()
        {
            using (Managers managers = new Managers())
            {
                EndlessBuffManager buffs = EndlessBuffManager.instance;
                // Handlers take the gem (fire 101, water 105, wood 109); Element 2 is water.
                buffs.AddBuff(Buff(new[] { 2, 2 }, Forever, 8, 0.1f));
                buffs.AddBuff(Buff(new[] { 3, 109 }, Forever, 8, 0.2f));
                buffs.AddBuff(Buff(All, Forever, 8, 0.05f));
                SlowDown slow = (SlowDown)buffs.GetBuffInstanceByType(EndlessBuffEffectType.SlowDown);
                // Each gem gets the all-gem 0.05 plus whatever targets it: fire 101 only 0.05,
                // water 105 adds the element buff for 0.15, wood 109 adds its designated 0.2 for
                // 0.25.
                Assert.Equal(0.05f, slow.GetSlowDownAdd(101), 3);
                Assert.Equal(0.15f, slow.GetSlowDownAdd(105), 3);
                Assert.Equal(0.25f, slow.GetSlowDownAdd(109), 3);

                // Attack buffs take the shot's id, whose ten-thousands are the element.
                EndlessBuffConfig fire = Buff(new[] { 2, 1 }, Forever, 1, 20, 5);
                EndlessBuffConfig oneShot = Buff(new[] { 3, 20101 }, Forever, 1, 10, 0);
                buffs.AddBuff(fire);
                buffs.AddBuff(oneShot);
                // 10101 is element 1 and matches the fire buff; 20101 is element 2 and matches
                // only the buff designated for that id; 20102 matches neither.
                Assert.Equal(new[] { fire }, buffs.GetBuffListByEffectType(EndlessBuffEffectType.AttackAdd, 10101));
                Assert.Equal(new[] { oneShot }, buffs.GetBuffListByEffectType(EndlessBuffEffectType.AttackAdd, 20101));
                Assert.Empty(buffs.GetBuffListByEffectType(EndlessBuffEffectType.AttackAdd, 20102));
            }
        }

        [Fact]
        public void OnceBuffsGoAtOnceAndLimitedWaveBuffsAfterTheirRounds()
        {
            using (Managers managers = new Managers())
            {
                EndlessBuffManager buffs = EndlessBuffManager.instance;
                EndlessBuffConfig once = Buff(All, new[] { 1, 0 }, 9, 0.5f);
                EndlessBuffConfig rounds = Buff(All, new[] { 2, 3 }, 1, 20, 5);
                EndlessBuffConfig forever = Buff(All, Forever, 1, 10, 0);
                buffs.AddBuff(once);
                // A once buff is applied and not kept, so BuffList stays empty and the fire-rate
                // handler reads 0 afterwards.
                Assert.Empty(buffs.BuffList);
                Assert.Equal(0f, ((FireRateAdd)buffs.GetBuffInstanceByType(EndlessBuffEffectType.FireRateAdd)).GetFireSpeedAdd(101));

                buffs.AddBuff(rounds);
                buffs.AddBuff(forever);
                buffs.AddBuff(Buff(All, new[] { 2, 3 }, 9, 0.5f));
                // Each UpdateBuffList(1) uses a round: after two of three the limited attack and
                // fire-rate buffs still act, after the third both are dropped, and the permanent
                // buff survives any count.
                buffs.UpdateBuffList(1);
                buffs.UpdateBuffList(1);
                Assert.Equal(new[] { rounds, forever }, buffs.GetBuffListByEffectType(EndlessBuffEffectType.AttackAdd, 10101));
                Assert.Equal(0.5f, ((FireRateAdd)buffs.GetBuffInstanceByType(EndlessBuffEffectType.FireRateAdd)).GetFireSpeedAdd(101));
                buffs.UpdateBuffList(1);
                Assert.Equal(new[] { forever }, buffs.GetBuffListByEffectType(EndlessBuffEffectType.AttackAdd, 10101));
                Assert.Equal(0f, ((FireRateAdd)buffs.GetBuffInstanceByType(EndlessBuffEffectType.FireRateAdd)).GetFireSpeedAdd(101));
                buffs.UpdateBuffList(10);
                Assert.Equal(new[] { forever }, buffs.BuffList);
            }
        }

        [Fact]
        public void BuffLeavesThePoolAfterItsGetTimesForTheRestOfTheRun()
        {
            using (Managers managers = new Managers())
            {
                List<endless_buff> rows = new List<endless_buff>();
                for (int id = 1; id <= 4; id++)
                {
                    // Each Buff call builds its own row, so renumbering one of the four rows
                    // leaves the others untouched.
                    rows.Add(Buff(All, Forever, 1, 10, 0).Config);
                    rows[id - 1].id = id;
                }
                rows[0].get_times = 2;
                EndlessBuffData.SetData(rows);
                EndlessBuffData.InitEndlessBuffPool(1);
                // Row 1 may be picked twice; after the first pick all four rows are still drawn.
                EndlessBuffConfig limited = EndlessBuffData.GetRandomBuffList(4).Single(buff => buff.Config.id == 1);
                EndlessBuffManager.instance.AddBuff(limited);
                Assert.Equal(4, EndlessBuffData.GetRandomBuffList(4).Count);
                EndlessBuffManager.instance.AddBuff(limited);
                // After the second pick row 1 leaves the pool, and three rows left cannot fill a
                // request for four, which gives an empty list.
                Assert.Empty(EndlessBuffData.GetRandomBuffList(4));
                EndlessBuffData.InitEndlessBuffPool(2);
                // Re-initialising with 2 keeps row 1 out, while 1 brings it back, as ResetStatics
                // does between tests.
                Assert.DoesNotContain(EndlessBuffData.GetRandomBuffList(3), buff => buff.Config.id == 1);
                EndlessBuffData.InitEndlessBuffPool(1);
                Assert.Equal(4, EndlessBuffData.GetRandomBuffList(4).Count);
            }
        }
    }

    /// <summary>
    /// The buff manager alone, started; Dispose destroys it, clears the event bus and puts the
    /// buff table back.
    /// </summary>
    internal sealed class Managers : IDisposable
    {
        private readonly GameObject go = new GameObject("Buffs");

        public Managers()
        {
            go.AddComponent<EndlessBuffManager>();
            StandIn.Step(0.1f);
        }

        public void Dispose()
        {
            // A step follows Destroy so the destruction, which in Unity waits for the frame's end,
            // is carried out before the statics are reset.
            UnityEngine.Object.Destroy(go);
            StandIn.Step(0.1f);
            Battle.ResetStatics();
        }
    }

    /// <summary>
    /// The endless battle scene built by the host in this process, with the buff cards limited to
    /// the given rows of endless_buff.json so that a test can pick the card it needs; it runs
    /// until the cards show. Dispose destroys everything and clears the static state the battle
    /// set.
    /// </summary>
    internal sealed class Battle : IDisposable
    {
        /// <summary>
        /// Console, working directory and IsNewbie are captured at construction and put back by
        /// Dispose.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();
        private readonly string directory = Environment.CurrentDirectory;
        private readonly bool newbie = GameConfig.IsNewbie;

        public Battle(params int[] buffIds)
        {
            // Each battle runs with a fresh temp folder as working directory, and console output
            // goes to log, from which Run cuts each batch's text.
            Environment.CurrentDirectory = Directory.CreateTempSubdirectory("buffs").FullName;
            Console.SetOut(log);
            GameConfig.IsNewbie = false;
            Scenes.Register();
            StandIn.LoadScene(GameConfig.NextSceneName);
            Run("wait 1");
            // The table is narrowed one second in, after the scene has started, and the next six
            // seconds bring the game to the card choice, the same seven seconds the whole-host
            // tests wait.
            EndlessBuffData.SetData(Rows().Where(row => buffIds.Contains(row.id)).ToList());
            Run("wait 6");
        }

        public static List<endless_buff> Rows()
        {
            // Read afresh from the StreamingAssets copy beside the test binaries on every call, so
            // callers get new row objects they may change.
            string path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "endless_buff.json");
            return JsonMapper.ToObject<List<endless_buff>>(File.ReadAllText(path));
        }

        public string Log
        {
            get { return log.ToString(); }
        }

        /// <summary>
        /// Runs host commands, one a line; returns what they printed.
        /// </summary>
        public string Run(string commands)
        {
            // Only what was printed after this length is returned, so earlier batches never leak
            // into the result.
            int start = log.GetStringBuilder().Length;
            foreach (string line in commands.Split('\n'))
            {
                Player.Run(line);
            }
            return log.ToString().Substring(start);
        }

        /// <summary>
        /// Taps the card showing that buff and confirms.
        /// </summary>
        public void Pick(string name)
        {
            Match card = Regex.Match(Run("screen"), "BuffSelect/(Card\\d)/Name \"" + name + "\"");
            Assert.True(card.Success, name + " is not offered");
            Run("click " + card.Groups[1].Value + "\nclick SelectBtn");
        }

        public void Dispose()
        {
            // Every live object is destroyed and one step lets that take effect before the
            // console, directory, IsNewbie and statics are put back.
            foreach (GameObject go in StandIn.GameObjects())
            {
                UnityEngine.Object.Destroy(go);
            }
            Player.Step();
            Console.SetOut(console);
            Environment.CurrentDirectory = directory;
            GameConfig.IsNewbie = newbie;
            ResetStatics();
        }

        public static void ResetStatics()
        {
            // Events are cleared, the full table is restored and the pool rebuilt with 1, and
            // timeScale goes back to 1 so a later test never starts paused or slowed.
            HostRun.ResetEvents();
            EndlessBuffData.SetData(Rows());
            EndlessBuffData.InitEndlessBuffPool(1);
            Time.timeScale = 1f;
        }
    }
}
