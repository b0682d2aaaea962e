namespace TowerDefense.Towers
{
    /// <summary>
    /// Something that sends a tower's attacks at its targets.
    /// </summary>
    public interface ILauncher
    {
    }
}
