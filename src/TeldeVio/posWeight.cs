namespace TeldeVio
{
    /// <summary>
    /// A row of the posWeight table: the draw weight of a tower list position.
    /// </summary>
    public class posWeight
    {
        public int id;
        public int weight;
    }
}
