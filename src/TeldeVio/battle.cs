namespace TeldeVio
{
    /// <summary>
    /// A row of the battle table: one battle setting (22 is the skill energy cap).
    /// </summary>
    public class battle
    {
        public int id;
        public int value;
    }
}
