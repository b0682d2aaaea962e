using Protobuf;

namespace TeldeVio
{
    /// <summary>
    /// A reward: its kind, its id (1 to 3 for the chests; 0 shows the kind's own icon) and how
    /// many.
    /// </summary>
    public class reward
    {
        public CURRENCY type;
        public int id;
        public int count;
    }
}
