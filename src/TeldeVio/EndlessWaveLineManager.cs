using System.Collections.Generic;
using Core.Utilities;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// The skills' effects on the lanes: the fire skill burning one lane or all of them, and the
    /// bomb's blast on the battle area.
    /// </summary>
    public class EndlessWaveLineManager : Singleton<EndlessWaveLineManager>
    {
        /// <summary>
        /// The burn effect of each lane, in lane order (0 to 4).
        /// </summary>
        public List<ParticleSystem> WaveLineEffectList;

        public ParticleSystem BombEffect;

        /// <summary>
        /// line is the 0-based lane.
        /// </summary>
        public void PlayWaveLineEffect(int line)
        {
            WaveLineEffectList[line].Play();
        }

        public void PlayAllWaveLineEffect()
        {
            for (int i = 0; i < WaveLineEffectList.Count; i++)
            {
                PlayWaveLineEffect(i);
            }
        }

        public void PlayBattleAreaBombEffect(Vector3 pos)
        {
            BombEffect.transform.position = pos;
            BombEffect.Play();
        }
    }
}
