namespace Core.Utilities
{
    /// <summary>
    /// A pair of ints: a grid cell (x column, y row).
    /// </summary>
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
