using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// The endless_boss rows by id, filled by the loader.
    /// </summary>
    public static class EndlessBossData
    {
        private static Dictionary<int, endless_boss> dataDic = new Dictionary<int, endless_boss>();

        public static void Init(List<endless_boss> list)
        {
            dataDic.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                dataDic[list[i].id] = list[i];
            }
        }

        /// <summary>
        /// Null when there is no such boss.
        /// </summary>
        public static endless_boss GetDataById(int id)
        {
            endless_boss data;
            dataDic.TryGetValue(id, out data);
            return data;
        }
    }
}
