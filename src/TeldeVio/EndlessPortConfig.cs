using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// One tunnel of a round with the enemies it spawns, in spawn order.
    /// </summary>
    public class EndlessPortConfig
    {
        public endless_port Config;
        public List<endless_enemy> EnemyDataList;
    }
}
