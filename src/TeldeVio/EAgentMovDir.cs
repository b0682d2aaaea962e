namespace TeldeVio
{
    /// <summary>
    /// The axis and sign an agent walks along toward its next node.
    /// </summary>
    public enum EAgentMovDir
    {
        None,
        ZPositive,
        ZNegative,
        XPositive,
        XNegative
    }
}
