using System.Collections.Generic;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// The buff cards of a run. The pool holds the buffs offered at the current level that were
    /// not used up; each draw is remembered so that a picked card slot gives its buff.
    /// </summary>
    public static class EndlessBuffData
    {
        private static List<endless_buff> buffRows = new List<endless_buff>();
        private static List<EndlessBuffConfig> allBuffs = new List<EndlessBuffConfig>();
        private static List<int> removedIds = new List<int>();
        private static List<EndlessBuffConfig> buffPool = new List<EndlessBuffConfig>();
        private static List<EndlessBuffConfig> lastDraw = new List<EndlessBuffConfig>();

        // Name colours by rarity 1 to 5: white, green, blue, purple, orange.
        private static readonly Color[] rareColors = new Color[]
        {
            new Color(1f, 1f, 1f),
            new Color(0.35f, 0.9f, 0.35f),
            new Color(0.3f, 0.65f, 1f),
            new Color(0.75f, 0.4f, 1f),
            new Color(1f, 0.6f, 0.15f)
        };

        public static void SetData(List<endless_buff> rows)
        {
            buffRows = rows;
        }

        /// <summary>
        /// Fills the pool for a level. Level 1 starts a run: picks and used-up buffs are forgotten.
        /// </summary>
        public static void InitEndlessBuffPool(int level)
        {
            if (level <= 1)
            {
                allBuffs.Clear();
                removedIds.Clear();
                for (int i = 0; i < buffRows.Count; i++)
                {
                    allBuffs.Add(new EndlessBuffConfig(buffRows[i]));
                }
            }
            buffPool.Clear();
            for (int i = 0; i < allBuffs.Count; i++)
            {
                endless_buff row = allBuffs[i].Config;
                if (level >= row.level[0] && level <= row.level[1] && !removedIds.Contains(row.id))
                {
                    buffPool.Add(allBuffs[i]);
                }
            }
        }

        /// <summary>
        /// count different buffs drawn from the pool, or none when the pool holds fewer.
        /// </summary>
        public static List<EndlessBuffConfig> GetRandomBuffList(int count)
        {
            lastDraw = new List<EndlessBuffConfig>();
            if (buffPool.Count < count)
            {
                return lastDraw;
            }
            List<EndlessBuffConfig> left = new List<EndlessBuffConfig>(buffPool);
            for (int i = 0; i < count; i++)
            {
                int index = Random.Range(0, left.Count);
                lastDraw.Add(left[index]);
                left.RemoveAt(index);
            }
            return lastDraw;
        }

        /// <summary>
        /// The buff in a card slot of the last draw.
        /// </summary>
        public static EndlessBuffConfig GetBuffByIndex(int index)
        {
            return lastDraw[index];
        }

        /// <summary>
        /// Takes a used-up buff out of the pool for the rest of the run.
        /// </summary>
        public static void RemoveFromBuffPool(int id)
        {
            if (!removedIds.Contains(id))
            {
                removedIds.Add(id);
            }
            buffPool.RemoveAll(buff => buff.Config.id == id);
        }

        public static Color GetColorByRare(int rare)
        {
            return rareColors[Mathf.Clamp(rare, 1, rareColors.Length) - 1];
        }
    }
}
