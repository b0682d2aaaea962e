using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace TeldeVio
{
    /// <summary>
    /// The tables read from the data files, by row type. Every row type has an int id.
    /// </summary>
    public static class JsonDataCenter
    {
        public static Dictionary<int, geminfo> gemInfoDic = new Dictionary<int, geminfo>();

        private static Dictionary<Type, Dictionary<int, object>> idTables = new Dictionary<Type, Dictionary<int, object>>();
        private static Dictionary<long, skilllevelinfo> skillLevelDic = new Dictionary<long, skilllevelinfo>();

        /// <summary>
        /// Keeps a table, replacing the one of the same row type.
        /// </summary>
        public static void AddTable<T>(List<T> rows)
        {
            FieldInfo idField = typeof(T).GetField("id");
            Dictionary<int, object> byId = new Dictionary<int, object>();
            for (int i = 0; i < rows.Count; i++)
            {
                byId[(int)idField.GetValue(rows[i])] = rows[i];
            }
            idTables[typeof(T)] = byId;

            if (typeof(T) == typeof(skilllevelinfo))
            {
                skillLevelDic.Clear();
                foreach (skilllevelinfo info in (IList)rows)
                {
                    skillLevelDic[SkillKey(info.id, info.level)] = info;
                }
            }
            else if (typeof(T) == typeof(geminfo))
            {
                gemInfoDic.Clear();
                foreach (geminfo gem in (IList)rows)
                {
                    gemInfoDic[gem.id] = gem;
                }
            }
        }

        /// <summary>
        /// The row with this id, or null.
        /// </summary>
        public static T GetById<T>(int id)
        {
            Dictionary<int, object> byId;
            object row;
            if (idTables.TryGetValue(typeof(T), out byId) && byId.TryGetValue(id, out row))
            {
                return (T)row;
            }
            return default(T);
        }

        /// <summary>
        /// A skill at a level, or null.
        /// </summary>
        public static skilllevelinfo GetSkillLevelInfo(int skillId, int level)
        {
            skilllevelinfo info;
            skillLevelDic.TryGetValue(SkillKey(skillId, level), out info);
            return info;
        }

        /// <summary>
        /// A monster status by id, or null.
        /// </summary>
        public static buffinfo GetBuffFromId(int id)
        {
            return GetById<buffinfo>(id);
        }

        private static long SkillKey(int skillId, int level)
        {
            return (long)skillId * 1000 + level;
        }
    }
}
