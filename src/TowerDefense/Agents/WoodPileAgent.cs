using TeldeVio;

namespace TowerDefense.Agents
{
    /// <summary>
    /// A wood pile the boss puts on a tunnel. It stands still where it was placed and soaks up
    /// the lane's shots; fire hurts it FireHurtRate times as much. When destroyed it tells the
    /// wood-pile skill, which stops tracking it.
    /// </summary>
    public class WoodPileAgent : Agent
    {
        public float FireHurtRate = 1;

        protected override void PathUpdate()
        {
        }

        protected override void OnPartialPathUpdate()
        {
        }

        /// <summary>
        /// No walking: only the animation and the shield timers.
        /// </summary>
        protected override void LateUpdate()
        {
            UpdateAction();
            HandleShieldWall();
        }

        public override void PlayDeath()
        {
            if (bInDeathState)
            {
                return;
            }
            EventCenter.Ins.BroadCast<int>(TeldeVio.EventType.EndlessWoodPileAgentRemoved, Id);
            base.PlayDeath();
        }
    }
}
