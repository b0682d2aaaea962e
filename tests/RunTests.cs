/*
 * Drives the endless mode from start to finish. Most tests send a typed command script (wait,
 * click, screen, key) to HostRun.Run, then check the printed screens and the order of log lines.
 * The score and heart tests build their managers by hand, fire events through EventCenter and step
 * time with StandIn.Step. The script constants below are joined into longer scripts, so each one
 * must end with its newline. Tests that touch EventCenter or EndlessScoreData reset them before
 * and after, because that state is static and outlives a single test.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TeldeVio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// The endless run: the countdown and clock, levels and rounds, the win past the last level,
    /// the loss when the hearts run out, the speed button, the score's combo and multi-kill, and
    /// the camera shake of a lost heart.
    /// </summary>
    public class RunTests
    {
        /// <summary>
        /// Picks and confirms the first buff card; each level's script sends this before it waits
        /// for monsters.
        /// </summary>
        private const string Pick = "click BuffSelect/Card0\nclick BuffSelect/SelectBtn\n";
        /// <summary>
        /// Opens the GM panel, presses Energy and closes the panel again; the GM panel test shows
        /// that this sets the energy text to 200.
        /// </summary>
        private const string Energy = "click GMButton\nclick GMPanel/Energy\nclick GMPanel/Close\n";
        /// <summary>
        /// One fire skill cast; Fire below spends one Energy top-up on two casts.
        /// </summary>
        private const string Burn = "click Energy/FireSkillBtn\n";

        /// <summary>
        /// The fire skill on every lane, twice, then twice again 3 s later (the GM panel pays).
        /// </summary>
        private const string Fire = Energy + Burn + Burn + "wait 3\n" + Energy + Burn + Burn;

        /// <summary>
        /// Reads the battle clock from a screen dump as seconds. For TimeText "01:07" the groups
        /// are 01 and 07, so the result is 1 * 60 + 7 = 67. If the screen has no TimeText, the
        /// groups are empty, int.Parse throws and the test fails.
        /// </summary>
        private static int Clock(string screen)
        {
            Match m = Regex.Match(screen, "TimeText \"(\\d\\d):(\\d\\d)\"");
            return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
        }

        /// <summary>
        /// Screen 0 is taken at 1.2 s, inside the countdown, with the start mask up and no boss
        /// info. Screen 1 is at 6 s and shows level one set up with full HP, a zero score and 100
        /// energy. Screen 2 comes 5 s after the pick, so the clock must read between 5 and 7 s,
        /// which allows for frame timing.
        /// </summary>
        [Fact]
        public void CountdownStartsLevelOneAndItsClock()
        {
            string output = HostRun.Run("wait 1.2\nscreen\nwait 4.8\nscreen\n" + Pick + "wait 5\nscreen");
            string[] screens = Screens(output);
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("Panel/CountDown \"3\"", screens[0]);
            Assert.Contains("UIStartMask", screens[0]);
            Assert.DoesNotContain("BossInfo", screens[0]);
            Assert.DoesNotContain("CountDown", screens[1]);
            Assert.DoesNotContain("UIStartMask", screens[1]);
            Assert.Contains("BossInfo \"第1关 火焰巨魔\"", screens[1]);
            Assert.Contains("WaveNum \"x1\"", screens[1]);
            Assert.Contains("HPInfo \"HP：300/300\"", screens[1]);
            Assert.Contains("ScoreText \"0000000\"", screens[1]);
            Assert.Contains("FireSkillBtn/Image/EnergyText \"100\"", screens[1]);
            Assert.InRange(Clock(screens[2]), 5, 7);
            // Everything logged before the first level-start line belongs to the countdown: its
            // haptic ticks must come in exactly this order, along with the BGM2 play and the
            // funnel analytics line. If the level never starts, IndexOf gives -1 and Substring
            // throws.
            string before = output.Substring(0, output.IndexOf("开始第 1 关"));
            Assert.Equal(new[] { "SoftImpact", "MediumImpact", "HeavyImpact", "HeavyImpact" },
                Regex.Matches(before, "Haptic: (\\w+)").Select(m => m.Groups[1].Value));
            Assert.Contains("[Audio] play BGM2", before);
            Assert.Contains("漏斗流统计", before);
        }

        /// <summary>
        /// Level 1: one lane of three monsters, all out 9 s after the pick. The gems on the lane kill
        /// them one by one (10 energy each); the round (and the level) ends only when the last is gone.
        /// </summary>
        [Fact]
        public void RoundEndsOnlyOnceItsLastMonsterIsGone()
        {
            // Screen 0 is 3 s after the pick. The 40 screens that follow come every 0.5 s and
            // cover 20 s, well past the 9 s the three monsters take to come out.
            string[] screens = Screens(HostRun.Run("wait 6\n" + Defence + Pick + "wait 3\nscreen\n" + Repeat("wait 0.5\nscreen\n", 40)));
            Assert.Contains("Lanes/Lane3/Tunel/EndlessFaZhen1(Clone)", screens[0]);
            Assert.DoesNotContain("Lane1/Tunel/EndlessFaZhen", screens[0]);
            // passed is the first screen that shows the level-pass message with its 100 points. It
            // must come after screen 0; if the message never shows, FindIndex gives -1, which also
            // fails.
            int passed = Array.FindIndex(screens, screen => screen.Contains("通过第1关，+100分"));
            Assert.True(passed > 0);
            // Before the pass, some screen must show 10 or 20 energy, one or two kills in. The
            // screen after the pass shows 30 energy, all three kills paid, with the wave counter
            // down to x0 and all five hearts left.
            Assert.Contains(screens.Take(passed + 1), screen => Regex.IsMatch(screen, "EnergyShow/EnergyText \"[12]0\""));
            Assert.Contains("WaveNum \"x1\"", screens[passed]);
            Assert.Contains("EnergyShow/EnergyText \"30\"", screens[passed + 1]);
            Assert.Contains("HpText \"x5\"", screens[passed + 1]);
            Assert.Contains("WaveNum \"x0\"", screens[passed + 1]);
            // After the pass, the buff select comes back for the next level.
            Assert.Contains(screens.Skip(passed + 1), screen => screen.Contains("BuffSelect/SelectBtn"));
        }

        /// <summary>
        /// The fire skill clears each round; level 3 and 4 have two rounds each. The run is won
        /// only after the fourth (last) level. Level 3's second bubble bomb, cast after the last
        /// burn, reaches the base and takes three hearts at once.
        /// </summary>
        [Fact]
        public void FireSkillClearsEveryLevelAndTheRunIsWonAfterTheLast()
        {
            // Each level runs pick, a wait for monsters, Fire, then a wait to clear. Screen 0 is
            // taken just after level 1 clears; level 2 takes no screen. Screens 1 to 3 follow
            // level 3's first round: before any burn, after one burn, and after the second
            // top-up's two burns. The wait of 17 s then Fire clears level 3's second round. Level
            // 4 gets two Fire casts 17 s apart for its two rounds, and screen 4 follows the win.
            string output = HostRun.Run("wait 6\n" + Pick + "wait 20\n" + Fire + "wait 2.5\nscreen\nwait 3.5\n"
                + Pick + "wait 20\n" + Fire + "wait 6\n"
                + Pick + "wait 18\nscreen\nwait 2\n" + Energy + Burn + "screen\n" + Burn + "wait 3\n" + Energy + Burn + Burn + "wait 2\nscreen\n"
                + "wait 17\n" + Fire + "wait 6\n"
                + Pick + "wait 20\n" + Fire + "wait 17\n" + Fire + "wait 6\nscreen");
            string[] screens = Screens(output);

            // Level 1 cleared by fire: the score is 130, the boss HP is 0, the gold coin effect is
            // playing and gold is above the 300 it started at.
            Assert.Contains("ScoreText \"0000130\"", screens[0]);
            Assert.Contains("HPInfo \"HP：0/300\"", screens[0]);
            Assert.Contains("Currency/CurrencyImage/Effect_UI_JinBi_HuoDe/Particle System (6)", screens[0]);
            Assert.True(int.Parse(Regex.Match(screens[0], "GoldText \"(\\d+)\"").Groups[1].Value) > 300);

            // Level 3 before any burn: two rounds to go, and HP is full, since the backreference
            // requires the current value to equal the maximum. The bar shows the Blood/0 sprite.
            Assert.Contains("WaveNum \"x2\"", screens[1]);
            Assert.Matches("HPInfo \"HP：(\\d+)/\\1\"", screens[1]);
            Assert.Contains("<UI/Endless/Blood/0>", screens[1]);
            // Right after the first burn, one cast has killed at least five monsters at once, so
            // the hit_5 badge shows, and the combo counter stands at 10 or more.
            Assert.Contains("OneTimeKill(Clone) <UI/DoubleHit/hit_5>", screens[2]);
            Assert.True(int.Parse(Regex.Match(screens[2], "DoubleHit/Text \"(\\d+)\"").Groups[1].Value) >= 10);
            // After the second top-up, one round is left, HP is full again at the round's maximum,
            // and the bar has switched from Blood/0 to Blood/di.
            Assert.Contains("WaveNum \"x1\"", screens[3]);
            Assert.Matches("HPInfo \"HP：(\\d+)/\\1\"", screens[3]);
            Assert.Contains("<UI/Endless/Blood/di>", screens[3]);
            Assert.DoesNotContain("<UI/Endless/Blood/0>", screens[3]);

            // Each milestone must be logged; since at equals its own sorted order, each one comes
            // after the one before it.
            string[] order = { "通过第1关", "开始第 2 关", "通过第2关", "开始第 3 关", "通过第3关", "开始第 4 关", "通过第4关", "you are winner" };
            int[] at = order.Select(line => output.IndexOf(line)).ToArray();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
            Assert.Single(Regex.Matches(output, "you are winner"));
            // From the first level start on, exactly one heavy haptic is allowed, and it must come
            // after the bubble bomb is cast. Cutting at the level start leaves out the countdown's
            // two heavy ticks.
            string play = output.Substring(output.IndexOf("开始第 1 关"));
            Assert.Single(Regex.Matches(play, "Haptic: HeavyImpact"));
            Assert.True(play.IndexOf("Haptic: HeavyImpact") > play.IndexOf("泡泡炸弹释放"));
            // Final screen: losing three hearts at once leaves x2, no rounds remain, and the
            // favorite panel shows after the win.
            Assert.Contains("HpText \"x2\"", screens[4]);
            Assert.Contains("WaveNum \"x0\"", screens[4]);
            Assert.Contains("FavoritePanel(Clone)", screens[4]);
        }

        /// <summary>
        /// Both waits are 4 s of script time. At 2x the battle clock moves 7 to 9 s, and back at 1x
        /// it moves only 3 to 5 s, so the button changes the game speed and not just its icon.
        /// </summary>
        [Fact]
        public void SpeedButtonSwitchesBetweenOneAndTwoTimes()
        {
            string[] screens = Screens(HostRun.Run("wait 6\n" + Pick + "wait 2\nscreen\nclick SwitchSpeed\nwait 4\nscreen\nclick SwitchSpeed\nwait 4\nscreen"));
            Assert.Contains("SwitchSpeed/Icon <UI/Endless/Speed/1>", screens[0]);
            Assert.Contains("SwitchSpeed/Icon <UI/Endless/Speed/2>", screens[1]);
            Assert.Contains("SwitchSpeed/Icon <UI/Endless/Speed/1>", screens[2]);
            Assert.InRange(Clock(screens[1]) - Clock(screens[0]), 7, 9);
            Assert.InRange(Clock(screens[2]) - Clock(screens[1]), 3, 5);
        }

        /// <summary>
        /// Hits (event 39) within 0.8 s of each other count one combo, shown from 10 and paid once
        /// at exactly 50, 100 and 200; a multi-kill pays only its highest tier of 5, 8 and 10.
        /// </summary>
        [Fact]
        public void ComboAndMultiKillPayOnlyAtTheirThresholds()
        {
            // The score manager is wired by hand (score text, combo panel that starts inactive,
            // badge template) before the first step, so it starts with all of them set.
            ResetEvents();
            GameObject panel = new GameObject("Panel");
            try
            {
                EndlessScoreManager score = new GameObject("Score").AddComponent<EndlessScoreManager>();
                score.transform.SetParent(panel.transform);
                score.ScoreText = score.gameObject.AddComponent<TextMeshProUGUI>();
                score.DoubleHit = new GameObject("DoubleHit");
                score.DoubleHit.AddComponent<CanvasGroup>();
                score.DoubleHit.transform.SetParent(panel.transform);
                score.DoubleHitText = score.DoubleHit.AddComponent<Text>();
                score.DoubleHit.SetActive(false);
                // Badge is only a template: each multi-kill clones it under the manager, so the
                // check below counts Badge(Clone) images under panel.
                score.OneTimeKillObj = new GameObject("Badge").AddComponent<Image>();
                score.OneTimeKillObj.transform.SetParent(score.transform);
                StandIn.Step(0.1f);
                // Broadcasts event 39 n times within one frame, so every hit falls inside the 0.8
                // s combo window.
                Action<int> hit = n =>
                {
                    for (int i = 0; i < n; i++)
                    {
                        EventCenter.Ins.BroadCast(39);
                    }
                };

                // Combo trace: 9 hits keep the counter hidden, and the 10th shows "10". At 50 the
                // combo pays 200 (score 200); at 100 it pays 500 (score 700).
                hit(9);
                Assert.False(score.DoubleHit.activeSelf);
                hit(1);
                Assert.True(score.DoubleHit.activeSelf);
                Assert.Equal("10", score.DoubleHitText.text);
                hit(39);
                Assert.Equal(0, EndlessScoreData.CurrentScore);
                hit(1);
                Assert.Equal(200, EndlessScoreData.CurrentScore);
                hit(49);
                Assert.Equal(200, EndlessScoreData.CurrentScore);
                hit(1);
                Assert.Equal(700, EndlessScoreData.CurrentScore);
                // A 0.5 s step is inside the 0.8 s window, so the combo carries on. It reaches 200
                // and pays 1500 (score 2200); going on to 300 pays nothing, because there is no
                // tier past 200.
                StandIn.Step(0.5f);
                hit(100);
                Assert.Equal(2200, EndlessScoreData.CurrentScore);
                hit(100);
                Assert.Equal("300", score.DoubleHitText.text);
                Assert.Equal(2200, EndlessScoreData.CurrentScore);
                // 1.5 s without a hit breaks the combo. The next 50 hits count from 1 again and
                // pay 200 again (score 2400).
                StandIn.Step(0.5f);
                StandIn.Step(0.5f);
                StandIn.Step(0.5f);
                hit(50);
                Assert.Equal("50", score.DoubleHitText.text);
                Assert.Equal(2400, EndlessScoreData.CurrentScore);

                // 4 kills pay nothing and add no badge. 5, 9 and 12 each pay only their highest
                // tier (5, 8 and 10) and each add one badge; together they add 800, bringing the
                // score to 3200.
                foreach (int kills in new[] { 4, 5, 9, 12 })
                {
                    EventCenter.Ins.BroadCast((int)EventEnum.OneTimeKill, kills);
                }
                Assert.Equal(3200, EndlessScoreData.CurrentScore);
                Assert.Equal(new[] { "UI/DoubleHit/hit_5", "UI/DoubleHit/hit_8", "UI/DoubleHit/hit_10" },
                    panel.GetComponentsInChildren<Image>().Where(i => i.name == "Badge(Clone)").Select(i => i.sprite.name));
                // After a step the score text shows the total padded to seven digits. After 2.3 s
                // more, every badge clone is gone.
                StandIn.Step(1f);
                Assert.Equal("0003200", score.ScoreText.text);
                StandIn.Step(1.2f);
                StandIn.Step(0.1f);
                Assert.DoesNotContain(panel.GetComponentsInChildren<Image>(), i => i.name == "Badge(Clone)");
            }
            finally
            {
                // The destroy takes effect on the step. The static score and the event bus are
                // reset so later tests start from zero.
                UnityEngine.Object.Destroy(panel);
                StandIn.Step(0.1f);
                EndlessScoreData.CurrentScore = 0;
                ResetEvents();
            }
        }

        /// <summary>
        /// A monster at the base takes hearts; each loss shakes both cameras for 0.25 s, and the
        /// heart that empties the bar broadcasts the loss once.
        /// </summary>
        [Fact]
        public void EachLostHeartShakesBothCamerasAndTheLastLosesTheRunOnce()
        {
            // Both cameras are created under the names this test expects to shake; the front
            // camera also gets ViewPortAdj.
            ResetEvents();
            GameObject back = new GameObject("BackCamera");
            back.AddComponent<Camera>();
            GameObject front = new GameObject("SceneCamera3D");
            front.AddComponent<Camera>();
            front.AddComponent<ViewPortAdj>();
            EndlessHomeBaseHPManager hearts = new GameObject("HomeBaseHP").AddComponent<EndlessHomeBaseHPManager>();
            // lost counts EndlessLose broadcasts. The same delegate instance is removed in
            // finally, so it is kept in a variable.
            int lost = 0;
            Action onLose = () => lost++;
            try
            {
                for (int i = 0; i < 5; i++)
                {
                    hearts.HeartList.Add(new GameObject("Heart" + i));
                    hearts.HeartList[i].transform.SetParent(hearts.transform);
                }
                hearts.hpTxt = hearts.gameObject.AddComponent<Text>();
                EventCenter.Ins.Add(TeldeVio.EventType.EndlessLose, onLose);
                // The hearts and the text are wired before the first step; "x5" confirms the
                // manager counted all five hearts.
                StandIn.Step(0.1f);
                Assert.Equal("x5", hearts.hpTxt.text);
                // Home positions are taken before the first hit: the shake must move both cameras
                // and then put them back exactly.
                Vector3 frontHome = front.transform.localPosition;
                Vector3 backHome = back.transform.localPosition;

                EventCenter.Ins.BroadCast(TeldeVio.EventType.EndlessEnemyReachedEndOfPath, 1);
                Assert.Equal("x4", hearts.hpTxt.text);
                // 0.05 s in, both cameras are off home. After 0.35 s in all, past the 0.25 s
                // shake, both are exactly home again.
                StandIn.Step(0.05f);
                Assert.NotEqual(frontHome, front.transform.localPosition);
                Assert.NotEqual(backHome, back.transform.localPosition);
                StandIn.Step(0.15f);
                StandIn.Step(0.15f);
                Assert.Equal(frontHome, front.transform.localPosition);
                Assert.Equal(backHome, back.transform.localPosition);

                // Heart trace: from 4, a loss of 3 leaves 1 and no loss is broadcast. A loss of 2
                // empties the bar and broadcasts the loss once. A further loss leaves "x0" and
                // does not broadcast again.
                EventCenter.Ins.BroadCast(TeldeVio.EventType.EndlessEnemyReachedEndOfPath, 3);
                Assert.Equal(0, lost);
                EventCenter.Ins.BroadCast(TeldeVio.EventType.EndlessEnemyReachedEndOfPath, 2);
                EventCenter.Ins.BroadCast(TeldeVio.EventType.EndlessEnemyReachedEndOfPath, 1);
                Assert.Equal("x0", hearts.hpTxt.text);
                Assert.Equal(1, lost);
                StandIn.Step(0.5f);
            }
            finally
            {
                EventCenter.Ins.Remove(TeldeVio.EventType.EndlessLose, onLose);
                UnityEngine.Object.Destroy(back);
                UnityEngine.Object.Destroy(front);
                UnityEngine.Object.Destroy(hearts.gameObject);
                StandIn.Step(0.1f);
                ResetEvents();
            }
        }
    }
}
