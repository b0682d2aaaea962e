/*
 * Checks the newbie guide end to end from the text log of one scripted run. The GuideRun fixture
 * plays Script once, keeps its output and the saved prefs file, then starts the game a second time
 * in the same directory. xUnit builds a class fixture once and hands it to every test, so no test
 * drives the game itself. Each test cuts a slice of that log with Step, Before or After, all built
 * on Between, and looks for log lines, screen entries or dialogue texts in it. Expected dialogue
 * comes from Words, read from the GuideConfig.json the game loads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The newbie guide, played once from a fresh working directory by the command
    /// script below, then started again in the same directory. Each test reads its own part of
    /// that run: the steps are split at GuideCtrl's own logs "第N步开始" (step N-1 starts).
    /// </summary>
    public class TutorialTests : IClassFixture<TutorialTests.GuideRun>
    {
        /// <summary>
        /// Every step of the guide, with a missed gem drop and a missed swap on the way.
        /// </summary>
        public const string Script = @"
wait 1
screen
click GuidePanel(Clone)/Button
screen
click GuidePanel(Clone)/Button
wait 3
screen
click GuidePanel(Clone)/Button
screen
click TowerBuyBtn
click TowerBuyBtn
wait 3
screen
click GuidePanel(Clone)/Button
wait 3
click GuidePanel(Clone)/Button
drag Image_Fire2 Image_TowerPos
drag Image_Fire2 Image_Fire1
screen
drag Image_Fire1 Image_TowerPos
wait 5
screen
click GuidePanel(Clone)/Button
wait 3
screen
click GuidePanel(Clone)/Button
wait 45
screen
click GuidePanel(Clone)/Button
click TowerBuyBtn
screen
drag Image_Wood Image_TowerPos2
wait 15
screen
click GuidePanel(Clone)/Button
wait 3
screen
click GuidePanel(Clone)/Button
screen
drag cell 1,3 cell 3,3
drag cell 1,3 cell 2,3
wait 90
screen
click GuidePanel(Clone)/Button
wait 3
screen
click GuidePanel(Clone)/Button
screen
click FireSkillBtn
wait 2
screen
click GuidePanel(Clone)/Button
wait 3
screen
click GuidePanel(Clone)/Button
wait 1
screen
click TowerBuyBtn
wait 1
screen";

        /// <summary>
        /// Log line that closes the last step's slice and splits the guide from the play after it.
        /// </summary>
        private const string Done = "新手指导已经完成了";

        private readonly GuideRun run;

        public TutorialTests(GuideRun run)
        {
            this.run = run;
        }

        [Fact]
        public void GuideStartsInsteadOfTheCountdown()
        {
            Assert.DoesNotContain("Exception", run.Output);
            Assert.Contains("开始新手引导", Before("第1步开始"));
            // Everything up to the finish must lack both the countdown text and the speed button's
            // screen entry.
            string guide = Before(Done);
            Assert.DoesNotContain("/CountDown \"", guide);
            Assert.DoesNotContain("Panel/SwitchSpeed <", guide);
            // The level starts only when the fire tower is placed and the first wave is called.
            Assert.DoesNotContain("开始第 1 关", Before("第6步开始"));
        }

        [Fact]
        public void StepsRunInOrderToTheEnd()
        {
            // Starting at 0 with a strict greater-than means step 1's marker may not sit at the
            // very start of the output. Each later marker must come after the one before it. The
            // full marker includes the step suffix, so searching for step 1 never matches step
            // 10's marker.
            int at = 0;
            for (int n = 1; n <= 15; n++)
            {
                int next = run.Output.IndexOf("第" + n + "步开始", StringComparison.Ordinal);
                Assert.True(next > at, "step " + n + " out of order or missing");
                at = next;
            }
            Assert.True(run.Output.IndexOf(Done, StringComparison.Ordinal) > at);
        }

        [Fact]
        public void OpeningLinesTypeOutAndATapCompletesOrGoesOn()
        {
            string[] shown = Tips(Step(1));
            Assert.Equal(3, shown.Length);
            // xUnit's StartsWith takes the expected prefix first, so this checks that Words[0]
            // begins with the partly typed text.
            Assert.StartsWith(shown[0], Words[0], StringComparison.Ordinal);
            Assert.True(shown[0].Length < Words[0].Length, "the first line should still be typing");
            Assert.Equal(Words[0], shown[1]);
            Assert.Equal(Words[1], shown[2]);
        }

        [Fact]
        public void BuyButtonIsRingedAndTwoTapsShowTwoFireGems()
        {
            string ringed = Step(2);
            Assert.Contains("GuidePanel(Clone)/Image_Rim <", ringed);
            Assert.Contains("Image_Tip/Text \"" + Words[2] + "\"", ringed);
            string gems = Step(3);
            Assert.Contains("GuidePanel(Clone)/Image_Fire1 <", gems);
            Assert.Contains("GuidePanel(Clone)/Image_Fire2 <", gems);
            // In the guide the buy button buys nothing.
            Assert.Contains("GoldText \"300\"", gems);
            Assert.DoesNotContain("<Filled>", gems);
            // Words[3] is not checked; step 3 shows only Words[4].
            Assert.Equal(new[] { Words[4] }, Tips(gems));
        }

        [Fact]
        public void DroppingOneGemOnTheOtherMergesThem()
        {
            string merge = Step(4);
            // Commands are echoed into the output with a "> " prefix. This slice covers only the
            // drop of Fire2 on the tower slot, which must log no merge.
            string missed = Between(merge, "> drag Image_Fire2 Image_TowerPos", "> drag Image_Fire2 Image_Fire1");
            Assert.DoesNotContain("合成", missed);
            Assert.Contains("合成了宝石", merge);
            string merged = Step(5);
            Assert.Contains("Image_Fire1/Image_2 <", merged);
            Assert.DoesNotContain("Image_Fire1/Image_1 <", merged);
            Assert.DoesNotContain("Image_Fire2 <", merged);
        }

        [Fact]
        public void MergedGemOnTheSlotPlacesALevelTwoFireTower()
        {
            Assert.Contains("生成一个2级的火焰塔", Step(5));
            Assert.Matches(@"\[screen\] cell 2,3 .*GrowUpTower Level1", Step(6));
        }

        [Fact]
        public void FirstWaveChargesPausesAndIsKilled()
        {
            string wave = Step(6);
            Assert.Contains("开始第 1 关", wave);
            Assert.Equal(new[] { Words[7], Words[8] }, Tips(wave));
            // The greedy capture runs to the last quote on the line. Both screens in step 6 must
            // show the same time, so the wave clock held still between them.
            string[] clock = Regex.Matches(wave, "TimeText \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, clock.Length);
            Assert.Equal(clock[0], clock[1]);
            Assert.Contains("通过第1关", Step(7));
            // Step 8 is not checked; step 9 must show exactly one dialogue line.
            Assert.Equal(Words[9], Tips(Step(9)).Single());
        }

        [Fact]
        public void WaterGemIsBoughtAndDraggedToItsSlot()
        {
            string water = Step(10);
            Assert.Contains("GuidePanel(Clone)/Image_Wood <", water);
            Assert.Contains("生成一个1级的水元素塔", water);
            Assert.Contains("开始第 2 关", water);
            Assert.Matches(@"\[screen\] cell 1,3 .*BlinkTower Level0", Step(11));
        }

        [Fact]
        public void TowersSwapOnTheFieldThenWarningAndLastWave()
        {
            Assert.Equal(new[] { Words[10], Words[11] }, Tips(Step(11)));
            string swap = Step(12);
            Assert.Contains("Image_Tip/Text \"交换\"", swap);
            // The first cell drag, to 3,3, must log the miss before the second drag, to 2,3, logs
            // the swap. Requiring missed > 0 also rules out the miss text opening the slice.
            int missed = swap.IndexOf("没有放置在火塔上", StringComparison.Ordinal);
            Assert.True(missed > 0 && swap.IndexOf("交换了位置", StringComparison.Ordinal) > missed);
            // Each search starts where the previous mark was found, so the marks must appear in
            // this order.
            Assert.True(Order(swap, "通过第2关", "执行了4次", "开始第 3 关"));
            string after = Step(13);
            Assert.Matches(@"\[screen\] cell 1,3 .*GrowUpTower Level1", after);
            Assert.Matches(@"\[screen\] cell 2,3 .*BlinkTower Level0", after);
        }

        [Fact]
        public void FireSkillIsPressedWithTheGuidesEnergy()
        {
            Assert.Equal(new[] { Words[12], Words[13] }, Tips(Step(13)));
            string skill = Step(14);
            Assert.Contains("EnergyShow/EnergyText \"100\"", skill);
            Assert.Contains("Image_Tip/Text \"释放技能\"", skill);
            Assert.Contains("释放了火技能1", skill);
        }

        [Fact]
        public void FinishSavesTheGuideAndTheNextStartCountsDown()
        {
            Assert.Equal(new[] { Words[14], Words[15] }, Tips(Step(15)));
            Assert.Contains("GemBattleGuide=1", run.Prefs);
            // after[0] runs from the finish up to the first screen command. after[1] is the dump
            // after the guide's last tap, and after[2] is the dump after the buy tap.
            string[] after = After(Done).Split("> screen");
            Assert.Contains("Panel/SwitchSpeed <", after[1]);
            // Buying works again: the tap puts one more tower on the field.
            Assert.Equal(Filled(after[1]) + 1, Filled(after[2]));
            Assert.DoesNotContain("开始新手引导", run.NextStart);
            Assert.Matches("/CountDown \"[1-3]\"", run.NextStart);
            Assert.Contains("开始第 1 关", run.NextStart);
        }

        /// <summary>
        /// The output from step n's log to step n+1's (or the finish).
        /// </summary>
        private string Step(int n)
        {
            // Step 15 ends at the finish log. For example, Step(3) starts with step 3's marker and
            // stops just before step 4's.
            return Between(run.Output, "第" + n + "步开始", n < 15 ? "第" + (n + 1) + "步开始" : Done);
        }

        private string Before(string mark)
        {
            return Between(run.Output, null, mark);
        }

        private string After(string mark)
        {
            return Between(run.Output, mark, null);
        }

        private static string Between(string text, string from, string to)
        {
            // The from mark is kept in the result and the to mark is cut off. A null from or to
            // means the start or the end of the text. The to mark is searched only from start
            // onward, so one that appears only before from fails as missing.
            int start = from == null ? 0 : text.IndexOf(from, StringComparison.Ordinal);
            Assert.True(start >= 0, "missing: " + from);
            int end = to == null ? text.Length : text.IndexOf(to, start, StringComparison.Ordinal);
            Assert.True(end >= 0, "missing: " + to);
            return text.Substring(start, end - start);
        }

        private static bool Order(string text, params string[] marks)
        {
            int at = 0;
            foreach (string mark in marks)
            {
                // A found index is reused as the next start, so two marks matching at the same
                // spot also pass.
                at = text.IndexOf(mark, at, StringComparison.Ordinal);
                if (at < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The dialogue texts the screens of this part show, in order.
        /// </summary>
        private static string[] Tips(string part)
        {
            // One entry per Tips/Text screen line, in log order, duplicates kept.
            return Regex.Matches(part, "GuidePanel\\(Clone\\)/Tips/Text \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
        }

        private static int Filled(string screen)
        {
            // Only single-digit cell coordinates match, and each filled cell line counts once.
            return Regex.Matches(screen, @"\[screen\] cell \d,\d <Filled> ").Count;
        }

        /// <summary>
        /// The guide's 16 lines as the game reads them.
        /// </summary>
        private static readonly string[] Words = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "GuideConfig.json")))["showWords"]
            .OfType<JsonData>().Select(w => (string)w).ToArray();

        /// <summary>
        /// One run of the guide and the start after it, shared by the tests.
        /// </summary>
        public sealed class GuideRun
        {
            /// <summary>
            /// The whole log of the scripted guide run.
            /// </summary>
            public readonly string Output;
            /// <summary>
            /// Text of the PlayerPrefs.txt file in the run's directory, read after the guide
            /// finished.
            /// </summary>
            public readonly string Prefs;
            /// <summary>
            /// Log of the second start, which only waits and takes one screen dump.
            /// </summary>
            public readonly string NextStart;

            public GuideRun()
            {
                Output = HostRun.Run(Script, null);
                // Dir is read before the second run. Passing it back makes the second start see
                // the prefs the guide saved.
                string dir = HostRun.Dir;
                Prefs = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt"));
                NextStart = HostRun.Run("wait 2\nscreen\nwait 6", null, dir);
            }
        }
    }
}
