/*
 * Checks the parts of the game around the battle: the loading screen, GM panel, FPS toggle,
 * restart and quit, first-start analytics, JSON save and read, and a TCP client against a local
 * listener. It also calls the FSM, the timed intro and the freeze breath directly. Host tests run
 * command scripts through HostRun.Run and read the printed screens. The other tests build
 * GameObjects in this process, step time with StandIn.Step, and destroy what they made in finally,
 * stepping once more so the destroy takes effect before the next test. Static settings they change
 * are saved first and put back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Host;
using TeldeVio;
using TMPro;
using TowerDefense.Agents;
using TowerDefense.Level;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// The screens and tools beside the battle (loading scene, GM panel, FPS counter, scene loader,
    /// analytics, JSON helper, TCP test) and the public calls of the classes nothing joins (FSM,
    /// timed level intro, freeze breath).
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// NextSceneName is static config that the loading screen reads, so the test saves it and
        /// restores it in finally. The canvas is kept across loads; otherwise the scene switch
        /// would destroy the loading component while the test still reads it.
        /// </summary>
        [Fact]
        public void LoadingDotsGrowToSixThenResetWhileTheNextSceneLoads()
        {
            string next = GameConfig.NextSceneName;
            GameConfig.NextSceneName = "LoadingTestNext";
            GameObject canvas = new GameObject("LoadingCanvas");
            try
            {
                LoadingScene loading = canvas.AddComponent<LoadingScene>();
                loading.loadingTxt = new GameObject("Text").AddComponent<TextMeshProUGUI>();
                loading.loadingTxt.transform.SetParent(canvas.transform);
                UnityEngine.Object.DontDestroyOnLoad(canvas);
                // Trace: after 0.25 s the text is plain LOADING. Each 0.5 s step adds a dot, up to
                // six; the seventh step wraps back to none and the eighth adds one again.
                StandIn.Step(0.25f);
                Assert.Equal("LOADING", loading.loadingTxt.text);
                List<string> texts = new List<string>();
                for (int i = 0; i < 8; i++)
                {
                    StandIn.Step(0.5f);
                    texts.Add(loading.loadingTxt.text);
                }
                Assert.Equal(new[] { "LOADING.", "LOADING..", "LOADING...", "LOADING....", "LOADING.....", "LOADING......", "LOADING", "LOADING." }, texts);
                // By then the scene named in NextSceneName is active.
                Assert.Equal("LoadingTestNext", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
            finally
            {
                GameConfig.NextSceneName = next;
                UnityEngine.Object.Destroy(canvas);
                StandIn.Step(0.1f);
            }
        }

        [Fact]
        public void GmPanelGivesGoldPlacesATowerTogglesMergingAndSetsEnergy()
        {
            // Screen 0 shows the panel open, gold at 300 and random merge mode. Gold raises gold
            // to 1200, CopyCat places a level-0 CopyCatTower, MergeMode switches to directed, and
            // Energy sets energy to 200. After Close the panel is gone.
            string[] screens = Screens(HostRun.Run("wait 8\nclick GMButton\nscreen\nclick GMPanel/Gold\nclick GMPanel/CopyCat\nclick GMPanel/MergeMode\n"
                + "click GMPanel/Energy\nscreen\nclick GMPanel/Close\nscreen"));
            Assert.Contains("GMPanel/RandomText \"合成模式（随机）\"", screens[0]);
            Assert.Contains("GoldText \"300\"", screens[0]);
            Assert.Contains("GoldText \"1200\"", screens[1]);
            Assert.Contains("CopyCatTower Level0", screens[1]);
            Assert.Contains("GMPanel/RandomText \"合成模式（定向）\"", screens[1]);
            Assert.Contains("EnergyShow/EnergyText \"200\"", screens[1]);
            Assert.DoesNotContain("GMPanel", screens[2]);
        }

        [Fact]
        public void FpsCounterShowsAndHidesWithP()
        {
            // P toggles the counter: hidden at first, shown after one press, hidden again after
            // the second.
            string[] screens = Screens(HostRun.Run("wait 1\nscreen\nkey P\nscreen\nkey P\nscreen"));
            Assert.DoesNotContain("GUI \"FPS：", screens[0]);
            Assert.Contains("GUI \"FPS：", screens[1]);
            Assert.DoesNotContain("GUI \"FPS：", screens[2]);
        }

        /// <summary>
        /// Restarted after the countdown, the battle has its 300 gold again and counts the points
        /// of the monsters the fire skill kills once (the dead scene's listeners are gone).
        /// </summary>
        [Fact]
        public void SceneLoaderRestartsTheBattleAndQuits()
        {
            // Gold takes 300 to 1300 before the restart, and the restarted battle is back at 300.
            // The fire cast 28 s after the pick scores 130, counted once. After Quit logs
            // Application.Quit, the last screen command prints nothing, which is why there are
            // three screens and not four.
            string output = HostRun.Run("wait 7\nclick GMButton\nclick GMPanel/Gold\nscreen\nclick GMPanel/Restart\nwait 8\nscreen\n"
                + "click Card0\nclick SelectBtn\nwait 28\nclick GMButton\nclick GMPanel/Energy\nclick GMPanel/Close\n"
                + "click FireSkillBtn\nwait 1\nscreen\nclick GMButton\nclick GMPanel/Quit\nscreen");
            string[] screens = Screens(output);
            Assert.Contains("GoldText \"1300\"", screens[0]);
            Assert.Contains("GoldText \"300\"", screens[1]);
            Assert.Contains("ScoreText \"0000130\"", screens[2]);
            Assert.Contains("Application.Quit", output);
            Assert.Equal(3, screens.Length);
        }

        [Fact]
        public void AnalyticsSendsFirstStartOnceAndFunnelStepsOnlyForward()
        {
            // The first run in a fresh directory logs both analytics events at error level and
            // saves the funnel step as 4 in PlayerPrefs.txt.
            string first = HostRun.Run("wait 1");
            Assert.Contains("[Error] 注册人数统计", first);
            Assert.Contains("[Error] 漏斗流统计:成功加载游戏战斗界面的人数", first);
            string prefs = Path.Combine(HostRun.Dir, "PlayerPrefs.txt");
            Assert.Contains("GemBattleStatistics=4", File.ReadAllLines(prefs));

            // The saved step is raised to 6 and the host runs again in the same directory. No
            // registration or funnel event is sent, and the stored 6 is not lowered.
            File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("GemBattleStatistics=4", "GemBattleStatistics=6"));
            string second = HostRun.Run("wait 1", null, HostRun.Dir);
            Assert.DoesNotContain("注册人数统计", second);
            Assert.DoesNotContain("漏斗流统计", second);
            Assert.Contains("GemBattleStatistics=6", File.ReadAllLines(prefs));
        }

        [Fact]
        public void JsonControllerSavesAndReadsBackWithVectors()
        {
            // The data folder does not exist yet, so the round trip also covers the save creating
            // it. The floats (1.75, 2.5, -4.25 and the rest) are exact binary fractions, so Equal
            // holds on them.
            string path = Path.Combine(Directory.CreateTempSubdirectory("json").FullName, "data", "hero.json");
            Solder solder = new Solder(new[] { 1.5f, 2f }, new Vector2(3f, -4.25f));
            Hero hero = new Hero(30, 1.75f, "Ying", 1, new Vector3(1f, 2.5f, -3f), new List<Solder> { solder });
            JsonController.Instance.SaveJson(path, hero);

            // Reading goes through Deserialization on an empty Hero; the scalar fields, the
            // Vector3 and the nested Solder's Vector2 and float array must all come back equal.
            Hero read = new Hero();
            read.Deserialization(JsonController.Instance.ReadFromFile(path));
            Assert.Equal(30, read.age);
            Assert.Equal(1.75f, read.height);
            Assert.Equal("Ying", read.name);
            Assert.Equal(1, read.gender);
            Assert.Equal(new Vector3(1f, 2.5f, -3f), read.startPos);
            Assert.Equal(new Vector2(3f, -4.25f), read.mySolder[0].testV2);
            Assert.Equal(new[] { 1.5f, 2f }, read.mySolder[0].myBullet);
        }

        [Fact]
        public void TcpSocketConnectsWhenItHasNoConnectionThenSendsAndLogsReplies()
        {
            // The listener on loopback port 9081 is not started yet, so the first connect must
            // fail.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 9081);
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            // The client logs through Console and the test polls from its own thread. Locking the
            // synchronized writer keeps those reads from overlapping its writes.
            TextWriter synced = TextWriter.Synchronized(log);
            Func<string> logged = () =>
            {
                lock (synced)
                {
                    return log.ToString();
                }
            };
            GameObject go = new GameObject("TestTcpSocket");
            try
            {
                TestTcpSocket socket = go.AddComponent<TestTcpSocket>();
                Console.SetOut(synced);
                // No server yet: the connect fails, and the next call connects again.
                socket.connectTcp();
                // Waits up to 5 s for the client's error line for the failed connect.
                Stopwatch watch = Stopwatch.StartNew();
                while (!logged().Contains("连接之后，出问题了") && watch.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(20);
                }
                // With the listener up, connectTcp is called until a connection is pending, which
                // shows that a failed client connects again on a later call.
                listener.Start();
                while (!listener.Pending() && watch.ElapsedMilliseconds < 5000)
                {
                    socket.connectTcp();
                    Thread.Sleep(20);
                }
                Assert.True(listener.Pending());
                using (TcpClient server = listener.AcceptTcpClient())
                {
                    NetworkStream stream = server.GetStream();
                    stream.ReadTimeout = 10000;
                    // Calls connectTcp until the accepted connection has data, within 10 s
                    // overall.
                    while (!stream.DataAvailable && watch.ElapsedMilliseconds < 10000)
                    {
                        socket.connectTcp();
                        Thread.Sleep(50);
                    }
                    // The first message is 18 bytes: ten lowercase letters, then the bytes 0 to 7.
                    // The loop reads until all 18 are in, because one Read may return fewer.
                    byte[] data = new byte[18];
                    for (int read = 0; read < data.Length;)
                    {
                        read += stream.Read(data, read, data.Length - read);
                    }
                    Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 }, data[10..]);
                    Assert.All(data[..10], b => Assert.InRange(b, (byte)'a', (byte)'z'));

                    // The client must read the two-byte reply and log it with its text.
                    stream.Write(new byte[] { (byte)'o', (byte)'k' });
                    while (!logged().Contains("客户端收到消息:ok") && watch.ElapsedMilliseconds < 20000)
                    {
                        Thread.Sleep(50);
                    }
                    Assert.Contains("客户端收到消息:ok", logged());
                }
                // The server closed the connection: once the client has read the close, a later call
                // connects again.
                while (logged().Split("Read Message is Called.").Length < 3 && watch.ElapsedMilliseconds < 25000)
                {
                    Thread.Sleep(50);
                }
                // Split gives at least 3 parts only after the read message has been logged twice,
                // which covers the reply and the close. After that and 200 ms more, connectTcp
                // must reach the listener again.
                Thread.Sleep(200);
                while (!listener.Pending() && watch.ElapsedMilliseconds < 25000)
                {
                    socket.connectTcp();
                    Thread.Sleep(50);
                }
                Assert.True(listener.Pending());
            }
            finally
            {
                Console.SetOut(console);
                listener.Stop();
                UnityEngine.Object.Destroy(go);
                StandIn.Step(0.1f);
            }
        }

        /// <summary>
        /// Counts the calls of a callback.
        /// </summary>
        private sealed class Calls
        {
            public int count;

            public void Add()
            {
                count++;
            }
        }

        /// <summary>
        /// The states go in with AddState in order, and each one sets its material when entered.
        /// ChangeState(5) selects the attack state, the second one added. Attack fires its callback
        /// on the fourth 0.25 s update (1 s) and not before. Die fires within three updates, and
        /// GetHit, never entered, never fires.
        /// </summary>
        [Fact]
        public void FsmManagerEntersItsStatesAndRunsTheCurrentOneOnly()
        {
            GameObject go = new GameObject("Enemy");
            try
            {
                MeshRenderer renderer = go.AddComponent<MeshRenderer>();
                Material move = new Material(), attack = new Material(), hit = new Material(), die = new Material();
                Calls attacks = new Calls(), hits = new Calls(), deaths = new Calls();
                FsmManager fsm = new FsmManager(4);
                fsm.AddState(new EnemyMove(renderer, move));
                fsm.AddState(new EnemyAttack(renderer, attack, attacks.Add));
                fsm.AddState(new EnemyGetHit(renderer, hit, hits.Add));
                fsm.AddState(new EnemyDie(renderer, die, deaths.Add));

                // Time.timeScale is static, so it is set to 1 before any timing is checked.
                Time.timeScale = 1f;
                fsm.ChangeState(0);
                Assert.Same(move, renderer.sharedMaterial);
                fsm.ChangeState(5);
                Assert.Same(attack, renderer.sharedMaterial);
                for (int i = 0; i < 4; i++)
                {
                    StandIn.Step(0.25f);
                    fsm.Update();
                    Assert.Equal(i == 3 ? 1 : 0, attacks.count);
                }
                fsm.ChangeState(3);
                Assert.Same(die, renderer.sharedMaterial);
                for (int i = 0; i < 3; i++)
                {
                    StandIn.Step(0.25f);
                    fsm.Update();
                }
                Assert.Equal(new[] { 1, 0, 1 }, new[] { attacks.count, hits.count, deaths.count });
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
                StandIn.Step(0.1f);
            }
        }

        /// <summary>
        /// Nothing has fired after 4 s and exactly one call has by 7 s, so the intro completes
        /// once, somewhere between 4 and 7 s.
        /// </summary>
        [Fact]
        public void TimedLevelIntroCompletesOnceAfterItsTime()
        {
            GameObject go = new GameObject("Intro");
            try
            {
                TimedLevelIntro intro = go.AddComponent<TimedLevelIntro>();
                Calls completed = new Calls();
                intro.introCompleted += completed.Add;
                Time.timeScale = 1f;
                for (int i = 0; i < 4; i++)
                {
                    StandIn.Step(1f);
                }
                Assert.Equal(0, completed.count);
                for (int i = 0; i < 3; i++)
                {
                    StandIn.Step(1f);
                }
                Assert.Equal(1, completed.count);
            }
            finally
            {
                UnityEngine.Object.Destroy(go);
                StandIn.Step(0.1f);
            }
        }

        /// <summary>
        /// Runs body in the battle scene, built in-process in a temp working directory with the
        /// tutorial done; the scene is unloaded after.
        /// </summary>
        private static void InBattle(Action body)
        {
            // The working directory is switched to a fresh temp folder and IsNewbie is turned off
            // so the battle skips the tutorial. Both are put back in finally, and loading
            // ScreenTestsEnd replaces the battle scene whatever body did.
            string directory = Directory.GetCurrentDirectory();
            bool newbie = GameConfig.IsNewbie;
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("battle").FullName);
            GameConfig.IsNewbie = false;
            try
            {
                Scenes.Register();
                StandIn.LoadScene(GameConfig.NextSceneName);
                body();
            }
            finally
            {
                StandIn.LoadScene("ScreenTestsEnd");
                GameConfig.IsNewbie = newbie;
                Directory.SetCurrentDirectory(directory);
            }
        }

        /// <summary>
        /// The first lane that has monsters is frozen with a deadly blow once they have grown in
        /// (invincible until then): they all die, the other lanes' stay.
        /// </summary>
        [Fact]
        public void FreezeBreathReleaseHitsEveryMonsterOfItsLaneOnly()
        {
            InBattle(() =>
            {
                // Steps up to 900 frames at 30 fps (30 s), confirming the buff pick whenever it
                // shows, until some lane holds a monster. GetWaveLineList can be null before the
                // level sets up its lanes.
                int lane = -1;
                for (int frame = 0; frame < 30 * 30 && lane < 0; frame++)
                {
                    StandIn.Step(1f / 30f);
                    if (EndlessBuffSelect.Ins.isActiveAndEnabled)
                    {
                        EndlessBuffSelect.Ins.OnClick(0);
                        EndlessBuffSelect.Ins.OnClickSelectBtn();
                    }
                    WaveLineAgentInsMgr[] lanes = AgentInsManager.Ins.GetWaveLineList();
                    lane = lanes == null ? -1 : Array.FindIndex(lanes, l => l.listAgent.Count > 0);
                }
                Assert.True(lane >= 0, "no monster came");
                // 12 more frames (0.4 s) let the monsters grow in; only those no longer invincible
                // are expected to die.
                for (int frame = 0; frame < 12; frame++)
                {
                    StandIn.Step(1f / 30f);
                }
                List<Agent> hit = AgentInsManager.Ins.GetWaveLineList()[lane].listAgent.FindAll(agent => !agent.configuration.bInvincible);
                Assert.NotEmpty(hit);
                // others is every agent not in hit, and every one of them must survive the freeze.
                List<Agent> others = new List<Agent>(AgentInsManager.Ins.agentList);
                others.RemoveAll(hit.Contains);

                // A damage of 1e6 kills any of the lane's monsters.
                new GameObject("FreezeBreath").AddComponent<FreezeBreath>().ReleaseFreeze(lane, 1e6f, null);
                Assert.All(hit, agent => Assert.True(agent.isDead));
                Assert.All(others, agent => Assert.False(agent.isDead));
            });
        }
    }
}
