namespace Protobuf
{
    /// <summary>
    /// Reward kinds. The number is part of the prop sprite paths (UI/Props/{type}).
    /// </summary>
    public enum CURRENCY
    {
        Gold = 1,
        Box = 2
    }
}
