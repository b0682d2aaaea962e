using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// A row of the endless_port table: one tunnel in one round ("wave") of a level. The boss,
    /// cooldown and drop columns are read from a round's first row, the score from a level's
    /// first row.
    /// </summary>
    public class endless_port
    {
        public int id;
        public int level;
        public int wave;

        /// <summary>
        /// Tunnel 1 to 5.
        /// </summary>
        public int tunel;

        /// <summary>
        /// Portal and tunnel material id.
        /// </summary>
        public int tunel_bg;

        /// <summary>
        /// The boss id (endless_boss).
        /// </summary>
        public int resource;
        public string boss_name;

        /// <summary>
        /// Milliseconds before the next round.
        /// </summary>
        public int cooldown;

        /// <summary>
        /// Milliseconds between two spawns on this tunnel.
        /// </summary>
        public int interval;

        /// <summary>
        /// Spawns on this tunnel; a pair (resource 103) is one spawn.
        /// </summary>
        public int amount;

        /// <summary>
        /// Above 0, every spawn is this endless_enemy; otherwise spawn n is enemy_list[n].
        /// </summary>
        public int enemy_id;
        public List<int> enemy_list;
        public float b_hp;
        public float b_speed;
        public int b_coin;
        public float drop_rate;
        public reward drop_reward;
        public int level_score;
    }
}
