using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// The levels of endless mode: each level is a list of rounds, each round a list of tunnels.
    /// Levels and rounds are ordered by number; the round index the callers pass is 0-based.
    /// </summary>
    public static class EndlessPortData
    {
        public static int MaxLevel;

        private static List<endless_port> portRows = new List<endless_port>();
        private static Dictionary<int, endless_enemy> enemyDic = new Dictionary<int, endless_enemy>();
        private static Dictionary<int, List<List<EndlessPortConfig>>> levelDic = new Dictionary<int, List<List<EndlessPortConfig>>>();

        /// <summary>
        /// Keeps the tables that Init builds the levels from.
        /// </summary>
        public static void SetData(List<endless_port> ports, List<endless_enemy> enemies)
        {
            portRows = ports;
            enemyDic.Clear();
            for (int i = 0; i < enemies.Count; i++)
            {
                enemyDic[enemies[i].id] = enemies[i];
            }
        }

        /// <summary>
        /// Groups the port rows by level and round.
        /// </summary>
        public static void Init()
        {
            levelDic.Clear();
            MaxLevel = 0;
            SortedDictionary<int, SortedDictionary<int, List<EndlessPortConfig>>> sorted = new SortedDictionary<int, SortedDictionary<int, List<EndlessPortConfig>>>();
            for (int i = 0; i < portRows.Count; i++)
            {
                endless_port row = portRows[i];
                SortedDictionary<int, List<EndlessPortConfig>> rounds;
                if (!sorted.TryGetValue(row.level, out rounds))
                {
                    rounds = new SortedDictionary<int, List<EndlessPortConfig>>();
                    sorted.Add(row.level, rounds);
                }
                List<EndlessPortConfig> tunels;
                if (!rounds.TryGetValue(row.wave, out tunels))
                {
                    tunels = new List<EndlessPortConfig>();
                    rounds.Add(row.wave, tunels);
                }
                EndlessPortConfig config = new EndlessPortConfig();
                config.Config = row;
                config.EnemyDataList = new List<endless_enemy>();
                if (row.enemy_id > 0)
                {
                    config.EnemyDataList.Add(enemyDic[row.enemy_id]);
                }
                else
                {
                    for (int j = 0; j < row.enemy_list.Count; j++)
                    {
                        config.EnemyDataList.Add(enemyDic[row.enemy_list[j]]);
                    }
                }
                tunels.Add(config);
            }
            foreach (KeyValuePair<int, SortedDictionary<int, List<EndlessPortConfig>>> level in sorted)
            {
                levelDic.Add(level.Key, new List<List<EndlessPortConfig>>(level.Value.Values));
                if (level.Key > MaxLevel)
                {
                    MaxLevel = level.Key;
                }
            }
        }

        /// <summary>
        /// The rounds of a level; empty when the level has none.
        /// </summary>
        public static List<List<EndlessPortConfig>> GetLevelWaveData(int level)
        {
            List<List<EndlessPortConfig>> rounds;
            if (!levelDic.TryGetValue(level, out rounds))
            {
                rounds = new List<List<EndlessPortConfig>>();
            }
            return rounds;
        }

        /// <summary>
        /// Monsters in a round; a pair counts twice.
        /// </summary>
        public static int GetWaveEnemiesCount(int level, int wave)
        {
            int count = 0;
            List<EndlessPortConfig> tunels = levelDic[level][wave];
            for (int i = 0; i < tunels.Count; i++)
            {
                for (int n = 0; n < tunels[i].Config.amount; n++)
                {
                    count += GetSpawnEnemy(tunels[i], n).resource == 103 ? 2 : 1;
                }
            }
            return count;
        }

        /// <summary>
        /// The health of every monster in a round together, the boss bar's total.
        /// </summary>
        public static float GetWaveEnemiesTotalHP(int level, int wave)
        {
            float hp = 0;
            List<EndlessPortConfig> tunels = levelDic[level][wave];
            for (int i = 0; i < tunels.Count; i++)
            {
                for (int n = 0; n < tunels[i].Config.amount; n++)
                {
                    endless_enemy enemy = GetSpawnEnemy(tunels[i], n);
                    hp += tunels[i].Config.b_hp * enemy.hp_rate * (enemy.resource == 103 ? 2 : 1);
                }
            }
            return hp;
        }

        /// <summary>
        /// The health of the first monster of a tunnel (1 to 5) in a round. A tunnel the round does
        /// not use gives the round's first tunnel.
        /// </summary>
        public static float GetWaveEnemiesHP(int level, int wave, int tunel)
        {
            List<EndlessPortConfig> tunels = levelDic[level][wave];
            EndlessPortConfig config = tunels[0];
            for (int i = 0; i < tunels.Count; i++)
            {
                if (tunels[i].Config.tunel == tunel)
                {
                    config = tunels[i];
                    break;
                }
            }
            return config.Config.b_hp * config.EnemyDataList[0].hp_rate;
        }

        public static float GetDropRate(int level, int wave)
        {
            return levelDic[level][wave][0].Config.drop_rate;
        }

        /// <summary>
        /// The round's reward; null when the round drops nothing.
        /// </summary>
        public static reward GetDropReward(int level, int wave)
        {
            return levelDic[level][wave][0].Config.drop_reward;
        }

        public static int GetLevelScore(int level)
        {
            return levelDic[level][0][0].Config.level_score;
        }

        private static endless_enemy GetSpawnEnemy(EndlessPortConfig config, int spawn)
        {
            return config.EnemyDataList[config.Config.enemy_id > 0 ? 0 : spawn];
        }
    }
}
