using UnityEngine;

namespace ActionGameFramework.Helpers
{
    /// <summary>
    /// Aiming sums for projectiles.
    /// </summary>
    public static class Ballistics
    {
        /// <summary>
        /// Where to aim a straight shot (start speed projectileSpeed, speeding up by acceleration)
        /// from origin so that it meets a target moving at targetVelocity: the target's position
        /// after the flight time, found by refining the time a few times.
        /// </summary>
        public static Vector3 CalculateLinearLeadingTargetPoint(Vector3 origin, Vector3 targetPosition,
            Vector3 targetVelocity, float projectileSpeed, float acceleration)
        {
            if (projectileSpeed <= 0 && acceleration <= 0)
            {
                return targetPosition;
            }
            Vector3 aimPoint = targetPosition;
            for (int i = 0; i < 4; i++)
            {
                float distance = Vector3.Distance(origin, aimPoint);
                float time;
                if (Mathf.Abs(acceleration) < 0.0001f)
                {
                    time = distance / projectileSpeed;
                }
                else
                {
                    // distance = speed * t + acceleration * t^2 / 2
                    float root = projectileSpeed * projectileSpeed + 2f * acceleration * distance;
                    if (root < 0)
                    {
                        return targetPosition;
                    }
                    time = (Mathf.Sqrt(root) - projectileSpeed) / acceleration;
                }
                aimPoint = targetPosition + targetVelocity * time;
            }
            return aimPoint;
        }
    }
}
