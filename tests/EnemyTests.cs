/*
 * Tests enemies, hearts and the boss in two ways. Two lazy host runs, NoTowers and Towers, are
 * made once and shared by every test that reads their split screens, so each script's timing must
 * stay in step with the indices the asserts use. The other tests build a small board in this
 * process with Board, spawn pooled monsters with Monster and step frames with Wait. They then hit,
 * slow, shield, push or bomb agents directly. Dispose loads an empty scene and clears the event
 * bus only when a board was built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Core.Economy;
using Core.Utilities;
using Host;
using LitJson;
using TeldeVio;
using TowerDefense.Agents;
using TowerDefense.Level;
using TowerDefense.Nodes;
using TowerDefense.UI.HUD;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// Enemies, hearts and the boss. What the player sees runs through the host with typed commands;
    /// the rules they rest on run in this process on a small board: the host's prefabs, five lanes
    /// (start z 110, end z 40) and the managers that agents and boss skills call.
    /// </summary>
    public class EnemyTests : IDisposable
    {
        /// <summary>
        /// One frame; Wait rounds every duration to a whole number of these.
        /// </summary>
        private const float Frame = 1f / 30f;
        /// <summary>
        /// Waits 8 s, then picks the first offered card.
        /// </summary>
        private const string Pick = "wait 8\nclick Card0\nclick SelectBtn\n";

        /// <summary>
        /// No towers: level 1 (tunnel 3) walks to the base, the boss's first skill title blinks
        /// about 20 s after the pick; its three monsters take three hearts and the level ends
        /// before the bubble bomb arrives; level 2's monsters take the last two.
        /// </summary>
        private static readonly Lazy<string[]> NoTowers = new Lazy<string[]>(() => HostRun.Run(Pick +
            "wait 19.5\nscreen\n" + Repeat("wait 0.5\nscreen\n", 5) + "wait 4\nscreen\nwait 5\nscreen\nwait 8\nclick Card0\nclick SelectBtn\nwait 40\nscreen").Split("> screen"));

        /// <summary>
        /// The GM's gems on all ten attack cells, then every level (a card picked whenever offered),
        /// a screen every 10 s. The first screen is after level 1.
        /// </summary>
        private static readonly Lazy<string[]> Towers = new Lazy<string[]>(() => HostRun.Run(Pick +
            "click GMButton\nclick Gold\nclick Gold\n" + Repeat("click GrowUp\nclick Blink\nclick CopyCat\n", 4) + "click Close\n" +
            string.Concat(Enumerable.Range(0, 5).Select(x => $"drag cell {x},0 cell {x},2\ndrag cell {x},1 cell {x},3\n")) +
            "wait 20\nscreen\n" + Repeat("click Card0\nclick SelectBtn\nwait 10\nscreen\n", 25)).Split("> screen"));

        /// <summary>
        /// Set by Board so Dispose knows whether this test has a board to tear down.
        /// </summary>
        private bool boardBuilt;

        // ---- from the host's start ----

        [Fact]
        public void MonstersWalkTheirLaneToTheBase()
        {
            // NoTowers parts: [1]–[6] are the screens at 19.5 s and then every 0.5 s, [7] comes 4
            // s later, [8] 5 s after that and [9] after level 2. All five hearts are still there
            // at [7] and some are gone by [8].
            Assert.Contains("HpText \"x5\"", NoTowers.Value[7]);
            Assert.DoesNotContain("HpText \"x5\"", NoTowers.Value[8]);
            Assert.Contains("play AttackTower", NoTowers.Value[8]);
            // Only the run with towers slows monsters, so the slow effect is looked for there.
            Assert.Matches("effect Monster10[1-3]\\(Clone\\)/SlowDown", string.Concat(Towers.Value));
        }

        [Fact]
        public void LostHeartsEndTheGame()
        {
            // The parts are joined back, and the play is cut from the first buff message, so the
            // count below only sees hits taken after the pick.
            string output = string.Join("> screen", NoTowers.Value);
            string play = output.Substring(output.IndexOf("获得buff"));
            string end = NoTowers.Value[9];
            Assert.Contains("HpText \"x0\"", end);
            Assert.Contains("HPInfo \"HP：0/", end);
            Assert.Contains("FavoritePanel(Clone)", end);
            Assert.Contains("Haptic: HeavyImpact", NoTowers.Value[8]);
            // Each lost heart gives one heavy haptic: three in level 1 and two in level 2 make
            // five.
            Assert.Equal(5, Regex.Matches(play, "Haptic: HeavyImpact").Count);
            Assert.Contains("开始第 2 关", play);
            Assert.DoesNotContain("开始第 3 关", play);
            Assert.DoesNotContain("you are winner", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void KilledMonstersPayPointsAndEnergy()
        {
            // Towers.Value[1] is the screen 20 s after the towers are placed, when level 1 is
            // over.
            string level1 = Towers.Value[1];
            Assert.Contains("EnergyText \"30\"", level1);
            // The score label is zero-padded to seven digits, so 130 points shows as "0000130".
            Assert.Contains("ScoreText \"0000130\"", level1);
            Assert.Contains("HPInfo \"HP：0/300\"", level1);
            Assert.Contains("HpText \"x5\"", level1);
        }

        [Fact]
        public void BossBlinksItsSkillTitleSummonsAndCasts()
        {
            // The title shows in one of the six screens around 20 s and is gone by [7].
            Assert.Contains(NoTowers.Value.Skip(1).Take(6), part => part.Contains("BossSkillTitle <UI/Endless/SkillTitle/"));
            Assert.DoesNotContain("BossSkillTitle", NoTowers.Value[7]);
            string log = string.Concat(NoTowers.Value.Take(9));
            Assert.Contains("泡泡炸弹 技能准备完成", log);
            Assert.Contains("泡泡炸弹释放", log);
        }

        /// <summary>
        /// A layer drained to zero and switched before its 0.2 s drain ends: the new layer stays full.
        /// </summary>
        [Fact]
        public void BossBarLayerSwitchedWhileDrainingStartsFull()
        {
            using (Battle battle = new Battle())
            {
                EndlessBossHPManager hp = EndlessBossHPManager.instance;
                // The layer is drained to 0 and switched after 0.1 s, inside its 0.2 s drain.
                hp.SetCurrentHP(0);
                battle.Run("wait 0.1");
                hp.SwitchHP();
                battle.Run("wait 0.3");
                Assert.Equal(1f, hp.HPImage2.fillAmount);
            }
        }

        [Fact]
        public void HealthBarsFollowTheirMonsterAndFaceTheCamera()
        {
            Board();
            MonsterAgent monster = Monster(0);
            Wait(0.5f);
            // 25 damage on 100 HP leaves three quarters, which is the bar's x scale checked below.
            Hit(monster, 25f);
            Wait(Frame);
            Transform bar = monster.healthBar.transform;
            Transform camera = GameObject.Find("SceneCamera3D").transform;
            // Compares facing directions rather than rotations, with a small tolerance for float
            // error.
            Assert.True((camera.rotation * Vector3.forward - bar.rotation * Vector3.forward).magnitude < 0.002f);
            Assert.Equal(new Vector3(0f, 0.07f, 0.04f), bar.localPosition);
            Assert.Equal(0.75f, monster.healthBar.healthBar.localScale.x, 3);
        }

        // ---- the rules ----

        /// <summary>
        /// Slows add up to 60 %; the stop buff freezes for its time; a push never passes the start.
        /// </summary>
        [Fact]
        public void SlowStopAndPushBackTiming()
        {
            Board();
            // Loads the shipped buff table so SetAgentBuffEffect(3) finds the stop buff's data.
            string buffs = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "buffinfo.json"));
            JsonDataCenter.AddTable(JsonMapper.ToObject<List<buffinfo>>(buffs));
            MonsterAgent slowed = Monster(0);
            MonsterAgent stopped = Monster(1);
            MonsterAgent pushed = Monster(2);
            Wait(1f);
            // The push must bring the monster back toward its start at z 110, within 0.2 of it,
            // but never past it.
            pushed.AgentBeRepelled();
            float highest = 0f;
            for (float t = 0f; t < 0.6f; t += Frame)
            {
                Wait(Frame);
                highest = Math.Max(highest, Z(pushed));
            }
            Assert.InRange(highest, 109.8f, 110f);

            float slowedZ = Z(slowed);
            float stoppedZ = Z(stopped);
            // Five slows of 0.15 add to 0.75 and are capped at 0.6, so speed 3 becomes 1.2 per
            // second, and 0.9 s moves 1.08 ± 0.05.
            for (int i = 0; i < 5; i++)
            {
                slowed.addSpeedSlowRate(0.15f);
            }
            // Stopped for longer than 0.9 s: the position is unchanged then, and by 2.0 s the
            // monster is moving and the frost effect has ended.
            stopped.SetAgentBuffEffect(3);
            Wait(0.9f);
            Assert.InRange(slowedZ - Z(slowed), 0.9f * 1.2f - 0.05f, 0.9f * 1.2f + 0.05f);
            Assert.True(slowed.SlowDownParticle.isPlaying);
            Assert.Equal(stoppedZ, Z(stopped));
            Assert.True(stopped.FrostParticle.isPlaying);
            Wait(1.1f);
            Assert.True(Z(stopped) < stoppedZ);
            Assert.False(stopped.FrostParticle.isPlaying);
        }

        [Fact]
        public void ShieldWallTakesDamageBeforeHealth()
        {
            Board();
            MonsterAgent monster = Monster(0);
            Wait(0.5f);
            monster.configuration.AddShieldWall(50f, 1f);
            // The first 30 goes into the 50-point shield and leaves 20, so health stays 100; the
            // second 30 takes that 20 and passes 10 on, leaving 90.
            Hit(monster, 30f);
            Assert.Equal(100f, monster.configuration.currentHealth);
            Hit(monster, 30f);
            Assert.Equal(90f, monster.configuration.currentHealth);
            // The broken shield is only gone after the next frame.
            Wait(Frame);
            Assert.False(monster.configuration.IsExistShieldWall);

            monster.configuration.AddShieldWall(50f, 1f);
            // A shield given time 1 is still there at 0.9 s and gone at 1.1 s, so the next 10
            // lands on health.
            Wait(0.9f);
            Assert.True(monster.configuration.IsExistShieldWall);
            Wait(0.2f);
            Assert.False(monster.configuration.IsExistShieldWall);
            Hit(monster, 10f);
            Assert.Equal(80f, monster.configuration.currentHealth);

            monster.configuration.AddShieldWall(50f, 0f);
            Wait(2f);
            // With bShieldBreak set, the hit removes the shield and all 10 lands on health.
            monster.bShieldBreak = true;
            Hit(monster, 10f);
            Assert.False(monster.configuration.IsExistShieldWall);
            Assert.Equal(70f, monster.configuration.currentHealth);
        }

        /// <summary>
        /// Also once more when the pooled monster comes back; the death effect goes back to its pool.
        /// </summary>
        [Fact]
        public void RewardIsPaidOncePerDeath()
        {
            Board();
            int points = 0;
            int energy = 0;
            // Handlers add up what AGENT_DIE and ENERGY_CHANGE pay, so a second payment would show
            // in the sums.
            EventCenter.Ins.Add<int>(TeldeVio.EventType.AGENT_DIE, value => points += value);
            EventCenter.Ins.Add<int>(TeldeVio.EventType.ENERGY_CHANGE, value => energy += value);
            Currency gold = EndlessLevelManager.instance.Currency;
            int startGold = gold.currentCurrency;

            MonsterAgent monster = Monster(0);
            Wait(0.5f);
            Hit(monster, 150f);
            // A second hit on a dead monster must pay nothing: the sums stay 10 points, 10 energy
            // and 5 gold, from EnemyData and SetAgentData.
            Hit(monster, 150f);
            Assert.Equal(new[] { 10, 10, 5 }, new[] { points, energy, gold.currentCurrency - startGold });
            Assert.False(monster.gameObject.activeSelf);
            Assert.Empty(AgentInsManager.instance.GetAgentsByTunel(1));
            Assert.Equal(0, EndlessLevelManager.instance.NumberOfEnemies);

            // 5.1 s lets the death effect finish and return to its pool.
            Wait(5.1f);
            Assert.DoesNotContain(StandIn.GameObjects(), go => go.name.StartsWith("AgentDeathEffect") && go.activeSelf);
            MonsterAgent again = Monster(0);
            // The pool hands back the same instance, whose second death must pay again: the sums
            // double to 20, 20 and 10.
            Assert.Same(monster, again);
            Wait(0.5f);
            Hit(again, 150f);
            Assert.Equal(new[] { 20, 20, 10 }, new[] { points, energy, gold.currentCurrency - startGold });
            // Only one death effect object exists, so the second death reused the pooled one.
            Assert.Single(StandIn.GameObjects(), go => go.name.StartsWith("AgentDeathEffect"));
        }

        [Fact]
        public void SixInTheTunnelListPicksAFreeTunnel()
        {
            Board();
            // One monster per lane, so lane index and waveLineID match.
            List<MonsterAgent> monsters = Enumerable.Range(0, 5).Select(lane => Monster(lane)).ToList();
            // Each 6 must take a different free tunnel: {2, 6, 6} shields three lanes including
            // lane 1, and five 6s shield all five. Tunnels count from 1 here, so tunnel 2 is lane
            // 1.
            foreach (int[] tunnels in new[] { new[] { 2, 6, 6 }, new[] { 6, 6, 6, 6, 6 } })
            {
                BossSkillShieldWall skill = new BossSkillShieldWall(Skill(1, tunnels, new[] { 2, 1 }, 0.5f, 0f));
                skill.Init();
                try
                {
                    // Shields are cleared and released 20 times, so every release has to meet the
                    // rule, not just the first.
                    for (int i = 0; i < 20; i++)
                    {
                        monsters.ForEach(m => m.configuration.ClearShieldWall());
                        skill.ReleaseSkill();
                        List<int> shielded = monsters.Where(m => m.configuration.IsExistShieldWall).Select(m => m.waveLineID).ToList();
                        Assert.Equal(tunnels.Length, shielded.Count);
                        Assert.Contains(1, shielded);
                        Assert.Equal(50f, monsters[shielded[0]].configuration.ShieldWallCurrentHealth);
                    }
                }
                finally
                {
                    // Cleared in finally so the skill's state does not reach the next tunnel list
                    // or test.
                    skill.Clear();
                }
            }
        }

        [Fact]
        public void WoodPileStandsUntilDestroyed()
        {
            Board();
            int removed = 0;
            EventCenter.Ins.Add<int>(TeldeVio.EventType.EndlessWoodPileAgentRemoved, id => removed = id);
            // A pooled 100 HP pile survives a 60 hit; the second 60 removes it from lane 0's list
            // and broadcasts its Id.
            WoodPileAgent pile = Poolable.TryGetPoolable(Resources.Load<GameObject>("Prefabs/Endless/WoodPile")).GetComponent<WoodPileAgent>();
            pile.Initialize();
            pile.SetAgentData(100f);
            AgentInsManager.instance.addAgent(pile);
            Wait(1f);
            Hit(pile, 60f);
            Assert.Contains(pile, AgentInsManager.instance.GetWaveLineList()[0].listAgent);
            Hit(pile, 60f);
            Assert.DoesNotContain(pile, AgentInsManager.instance.GetWaveLineList()[0].listAgent);
            Assert.Equal(pile.Id, removed);
        }

        /// <summary>
        /// Dead at the third hit (effect[0]) or at once by the fire skill; stunned it waits, then
        /// floats on (effect[1] 35/s) and takes 3 hearts 0.65 s after reaching the base. In the run
        /// with towers, their shots count.
        /// </summary>
        [Fact]
        public void BubbleBombCountsItsHits()
        {
            string log = string.Concat(Towers.Value);
            // In the towers run, some bomb was hit once and none reached a fourth hit.
            Assert.Matches("BubbleBombAgent Id: [0-9]+, AttackCount: 1 ", log);
            Assert.DoesNotContain("AttackCount: 4", log);
            Board();
            int hearts = 0;
            EventCenter.Ins.Add<int>(EventDefine.DecreaseHome, count => hearts += count);
            BossSkillBubbleBomb skill = new BossSkillBubbleBomb(Skill(2, new[] { 6 }, new[] { 3, 1 }, 3f, 35f));
            skill.Init();
            try
            {
                skill.ReleaseSkill();
                BubbleBombAgent hit = Bombs().Single();
                // The bomb stays after hits 1 and 2, is gone at hit 3, and the fourth broadcast
                // finds nothing to remove.
                for (int i = 1; i <= 4; i++)
                {
                    EventCenter.Ins.BroadCast<int>(EventDefine.GetHit, hit.Id);
                    Assert.Equal(i < 3, Bombs().Contains(hit));
                }

                skill.ReleaseSkill();
                BubbleBombAgent burnt = Bombs().Single();
                EventCenter.Ins.BroadCast<int>(EventDefine.FireSkillKillBubbleBomb, burnt.Id);
                Assert.Empty(Bombs());

                skill.ReleaseSkill();
                BubbleBombAgent stunned = Bombs().Single();
                // Stunned: 0.9 s later it has not left z 110.
                EventCenter.Ins.BroadCast<int, int>(EventDefine.BubbleBombBeDizzinessed, stunned.Id, 1000);
                skill.Update(0.9f);
                Assert.Equal(110f, Z(stunned));
                // Lane length 70 (110 to 40) at 35 per second takes 2 s. The loop reaches about
                // 3.5 s in total: the bomb is gone but no heart has been taken yet. The extra 0.2
                // s passes the 0.65 s delay and takes 3 hearts.
                for (float t = 0f; t < 2.6f; t += Frame)
                {
                    skill.Update(Frame);
                }
                Assert.Equal(0, hearts);
                Assert.Empty(Bombs());
                skill.Update(0.2f);
                Assert.Equal(3, hearts);
            }
            finally
            {
                skill.Clear();
            }
        }

        // ---- the small board ----

        /// <summary>
        /// The scene camera, the level manager with five lanes, the agent lists, the battle UI and
        /// the buff cards (the level manager's start needs them).
        /// </summary>
        private void Board()
        {
            // Set first, so Dispose still tears down when building stops partway.
            boardBuilt = true;
            // Clears the event bus, so handlers left by earlier tests cannot add to this test's
            // sums.
            ResetEvents();
            Scenes.Register();
            StandIn.RegisterScene("EnemyBoard", () =>
            {
                // The camera is tilted 60°; the health bar test compares the bar's facing with it.
                Kit.Add<Camera>(null, "SceneCamera3D").transform.rotation = Quaternion.Euler(60f, 0f, 0f);
                GameObject managers = Kit.Obj(null, "LevelManager");
                managers.AddComponent<EndlessGameUI>();
                EndlessLevelManager level = managers.AddComponent<EndlessLevelManager>();
                // The wave manager on this object is disabled so the level spawns nothing on its
                // own; the tests spawn by hand.
                managers.GetComponent<EndlessWaveManager>().enabled = false;
                managers.AddComponent<AgentInsManager>();
                managers.AddComponent<EndlessBuffSelect>().enabled = false;
                // Five lanes 10 apart on x, each start at z 110 linked straight to its end at z 40
                // through a FixedNodeSelector.
                for (int lane = 0; lane < 5; lane++)
                {
                    Node start = Kit.Add<Node>(null, "Lane" + lane + "/Start");
                    Node end = Kit.Add<Node>(null, "Lane" + lane + "/End");
                    start.transform.position = new Vector3(10f * lane, 0f, 110f);
                    end.transform.position = new Vector3(10f * lane, 0f, 40f);
                    start.gameObject.AddComponent<FixedNodeSelector>().linkedNodes.Add(end);
                    level.StartingNodeList.Add(start);
                    level.EndNodeList.Add(end);
                }
            });
            // One frame after loading lets the components' start code run before any spawn.
            StandIn.LoadScene("EnemyBoard");
            Wait(Frame);
        }

        /// <summary>
        /// A plain monster (100 HP, speed 3, 5 coins) spawned on the lane as a lane's spawner does.
        /// </summary>
        private static MonsterAgent Monster(int lane)
        {
            Node start = EndlessLevelManager.instance.StartingNodeList[lane];
            // Taken from the pool, so a dead monster comes back as the same instance; EnemyData
            // pays 10 points and 10 energy on death.
            MonsterAgent agent = Poolable.TryGetPoolable(Prefabs.Monsters[1].agentPrefab.gameObject).GetComponent<MonsterAgent>();
            agent.EnemyData = new endless_enemy { point = 10, energy = 10 };
            agent.transform.position = start.transform.position;
            agent.SetNode(start, lane);
            agent.Initialize();
            agent.SetAgentData(100f, 3f, 5);
            AgentInsManager.instance.addAgent(agent);
            return agent;
        }

        private static boss_skill Skill(int type, int[] tunnels, int[] target, float effect0, float effect1)
        {
            // Both id and skill_class are set to type, and effect holds the skill's two numbers in
            // order.
            return new boss_skill { id = type, skill_class = type, tunnel = tunnels.ToList(), target = target.ToList(), effect = new List<float> { effect0, effect1 } };
        }

        private static List<BubbleBombAgent> Bombs()
        {
            // Bombs are found in every lane's list, so an empty result means none is left
            // anywhere.
            return AgentInsManager.instance.GetWaveLineList().SelectMany(lane => lane.listAgent).OfType<BubbleBombAgent>().ToList();
        }

        private static void Hit(Agent agent, float damage)
        {
            // Damage comes from the agent's own position, with no source.
            agent.TakeDamage(damage, agent.position, null);
        }

        private static float Z(Agent agent)
        {
            return agent.transform.position.z;
        }

        private static void Wait(float seconds)
        {
            // The duration is rounded to whole frames: 0.9 s is 27 steps and 5.1 s is 153.
            for (int i = 0; i < Math.Round(seconds / Frame); i++)
            {
                StandIn.Step(Frame);
            }
        }

        /// <summary>
        /// Empties the board and the event bus.
        /// </summary>
        public void Dispose()
        {
            if (!boardBuilt)
            {
                return;
            }
            // Loading the empty scene drops every board object before the event bus is cleared.
            StandIn.LoadScene("Empty");
            ResetEvents();
        }
    }
}
