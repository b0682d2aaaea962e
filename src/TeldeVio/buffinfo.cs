using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// A row of the buffinfo table: a status put on monsters. buff_func[0] 3 stops them moving.
    /// </summary>
    public class buffinfo
    {
        public int id;
        public List<int> buff_func;

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public int last;
    }
}
