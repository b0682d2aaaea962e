namespace TeldeVio
{
    /// <summary>
    /// A row of the endless_enemy table. resource is 100 plus the index in the lane's prefab list;
    /// 103 spawns a pair.
    /// </summary>
    public class endless_enemy
    {
        public int id;
        public int resource;
        public float hp_rate;
        public float speed_rate;
        public int coin_rate;

        /// <summary>
        /// Score for a kill.
        /// </summary>
        public int point;

        /// <summary>
        /// Skill energy for a kill.
        /// </summary>
        public int energy;
    }
}
