using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// A row of the boss_skill table.
    /// </summary>
    public class boss_skill
    {
        public int id;

        /// <summary>
        /// EndlessBossSkillType.
        /// </summary>
        public int skill_class;

        /// <summary>
        /// Milliseconds between two releases.
        /// </summary>
        public int cool_down;

        /// <summary>
        /// Tunnels 1 to 5; 6 is one more random tunnel.
        /// </summary>
        public List<int> tunnel;

        /// <summary>
        /// [0] EndlessBossSkillUseTarget, [1] EndlessBossSkillTunelType.
        /// </summary>
        public List<int> target;

        /// <summary>
        /// Skill values. ShieldWall: part of the health, seconds. BubbleBomb: hits to kill,
        /// speed. WoodPile: part of a monster's health, fire damage rate.
        /// </summary>
        public List<float> effect;
    }
}
