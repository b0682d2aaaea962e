namespace TeldeVio
{
    /// <summary>
    /// Small helpers: unique agent ids.
    /// </summary>
    public static class GameUtils
    {
        private static int lastId;

        /// <summary>
        /// A new id on each call, 1, 2, 3...
        /// </summary>
        public static int GetId()
        {
            return ++lastId;
        }
    }
}
