/*
 * Reads the game's data tables and checks the level rules EndlessPortData builds from them.
 * ReadShippedTables clears GameConfig.JsonReadDone, adds a JsonDataInit to a new object and steps
 * frames until the flag is set, then calls EndlessPortData.Init. One test checks the shipped
 * values. The other puts hand-made rows in with SetData and reads back round grouping, enemy
 * counts and HP. The tables are static state shared by every test, so the second test reads the
 * shipped tables again in its finally block.
 */
using System.Collections.Generic;
using TeldeVio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tables: read at start through JsonDataInit, JsonDataReader and
    /// JsonController, and the level rules EndlessPortData builds from them.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Reads the shipped tables as the battle scene's ManagerRoot does.
        /// </summary>
        private static void ReadShippedTables()
        {
            // Clearing the flag first makes the loop below wait for this read, so a flag left set
            // by an earlier test cannot end it at once.
            GameConfig.JsonReadDone = false;
            GameObject root = new GameObject("DataTestsRoot");
            root.AddComponent<JsonDataInit>();
            // At most 100 steps of 1/30 s, about 3.3 s of game time; if the read never finishes,
            // ShippedTablesLoad's first assert fails.
            for (int i = 0; i < 100 && !GameConfig.JsonReadDone; i++)
            {
                StandIn.Step(1f / 30f);
            }
            // Unity destroys an object at the end of the frame, so one more step is taken before
            // anything else runs.
            Object.Destroy(root);
            StandIn.Step(1f / 30f);
            // Init runs only after the read, because it builds the level rules from the tables
            // just loaded.
            EndlessPortData.Init();
        }

        [Fact]
        public void ShippedTablesLoad()
        {
            ReadShippedTables();
            Assert.True(GameConfig.JsonReadDone);
            Assert.Equal(4, EndlessPortData.MaxLevel);
            Assert.Equal(16, GuideConfig.showWords.Length);
            Assert.NotNull(JsonDataCenter.GetSkillLevelInfo(99902, 6));
            Assert.NotNull(JsonDataCenter.GetSkillLevelInfo(99901, 1));
            Assert.Equal(2, EndlessPortData.GetLevelWaveData(3).Count);
        }

        private static endless_port Row(int level, int wave, int tunel, int amount, int enemy, List<int> list = null)
        {
            // A null enemy list becomes empty. Every row gets b_hp 100, which the HP total scales
            // by each enemy's hp_rate: 100 for enemy 1, 50 for enemy 3.
            return new endless_port { level = level, wave = wave, tunel = tunel, amount = amount, enemy_id = enemy, enemy_list = list ?? new List<int>(), b_hp = 100 };
        }

        [Fact]
        public void RoundsComeGroupedAndInOrderAndAPairCountsTwice()
        {
            List<endless_enemy> enemies = new List<endless_enemy>
            {
                new endless_enemy { id = 1, resource = 101, hp_rate = 1f },
                new endless_enemy { id = 3, resource = 103, hp_rate = 0.5f },
            };
            // The rows are out of order: level 2's second round comes first. Init groups them by
            // level and wave, so level 2 gets two rounds, and round 1 keeps its tunnels in row
            // order, 5 then 1.
            List<endless_port> rows = new List<endless_port>
            {
                Row(2, 2, 4, 1, 1),
                Row(1, 1, 3, 2, 1),
                Row(2, 1, 5, 2, 0, new List<int> { 1, 3 }),
                Row(2, 1, 1, 1, 3),
            };
            try
            {
                EndlessPortData.SetData(rows, enemies);
                EndlessPortData.Init();

                Assert.Equal(2, EndlessPortData.MaxLevel);
                List<List<EndlessPortConfig>> level2 = EndlessPortData.GetLevelWaveData(2);
                Assert.Equal(2, level2.Count);
                Assert.Equal(new[] { 5, 1 }, level2[0].ConvertAll(c => c.Config.tunel));
                Assert.Equal(4, level2[1][0].Config.tunel);

                // Round 1 of level 2: tunnel 5 spawns 101 then a 103 pair, tunnel 1 one 103 pair.
                Assert.Equal(5, EndlessPortData.GetWaveEnemiesCount(2, 0));
                // Counted as 1 + 2 + 2 = 5 enemies; each member of a pair carries its own 50 HP,
                // giving 300.
                Assert.Equal(100f + 2 * 50f + 2 * 50f, EndlessPortData.GetWaveEnemiesTotalHP(2, 0));
                // Level 1 has one row, with amount 2 of enemy 1, so its round counts 2.
                Assert.Equal(2, EndlessPortData.GetWaveEnemiesCount(1, 0));
            }
            finally
            {
                ReadShippedTables();
            }
        }
    }
}
