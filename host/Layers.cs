// host/ stands in for the Unity player that loads the scenes: the project's layer settings.
namespace Host
{
    /// <summary>
    /// The physics layers of the board, which EndlessGameUI's LayerMasks pick.
    /// </summary>
    internal static class Layers
    {
        public const int Placement = 8;
        public const int WaveLine = 9;
        public const int BattleArea = 10;
        public const int Tower = 11;
        public const int Ground = 12;
    }
}
