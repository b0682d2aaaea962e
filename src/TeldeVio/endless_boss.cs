using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// A row of the endless_boss table; id is the port row's resource.
    /// </summary>
    public class endless_boss
    {
        public int id;

        /// <summary>
        /// boss_skill ids.
        /// </summary>
        public List<int> skill;
    }
}
