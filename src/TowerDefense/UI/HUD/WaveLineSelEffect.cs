using UnityEngine;

namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// Sits on a lane's collider: which lane it is (0 to 4) and the effect that lights the lane up
    /// while a fire skill tower is dragged over it.
    /// </summary>
    public class WaveLineSelEffect : MonoBehaviour
    {
        public int waveLineId;

        public ParticleSystem selectEffect;

        public void SetParticleSystem(bool play)
        {
            if (selectEffect == null)
            {
                return;
            }
            if (play)
            {
                selectEffect.Play();
            }
            else
            {
                selectEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
    }
}
