namespace TeldeVio
{
    /// <summary>
    /// Which towers a buff acts on: target_type[0]. target_type[1] holds the element or the gem id.
    /// </summary>
    public enum EndlessBuffUseTarget
    {
        All = 1,
        Element = 2,
        Designated = 3
    }
}
