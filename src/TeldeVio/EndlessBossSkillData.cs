using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// The boss_skill rows by id, filled by the loader.
    /// </summary>
    public static class EndlessBossSkillData
    {
        private static Dictionary<int, boss_skill> dataDic = new Dictionary<int, boss_skill>();

        public static void Init(List<boss_skill> list)
        {
            dataDic.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                dataDic[list[i].id] = list[i];
            }
        }

        /// <summary>
        /// Null when there is no such skill.
        /// </summary>
        public static boss_skill GetDataById(int id)
        {
            boss_skill data;
            dataDic.TryGetValue(id, out data);
            return data;
        }
    }
}
