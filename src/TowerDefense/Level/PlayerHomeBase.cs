using Core.Health;

namespace TowerDefense.Level
{
    /// <summary>
    /// A home base at the end of the lanes; its health counts in
    /// EndlessLevelManager.GetAllHomeBasesHealth.
    /// </summary>
    public class PlayerHomeBase : DamageableBehaviour
    {
    }
}
