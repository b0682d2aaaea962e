namespace Core.Health
{
    /// <summary>
    /// The side a source of damage belongs to. It is only handed along with the damage
    /// (Damager.alignmentProvider, TakeDamage); nothing asks it anything.
    /// </summary>
    public interface IAlignmentProvider
    {
    }
}
