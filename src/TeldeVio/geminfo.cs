using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// A row of the geminfo table: a gem and the endless_enemy ids it summons.
    /// </summary>
    public class geminfo
    {
        public int id;
        public List<int> summon;
    }
}
