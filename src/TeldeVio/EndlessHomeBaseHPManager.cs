/*
 * Tracks the player's base HP, one point for each heart in HeartList. Each
 * EndlessEnemyReachedEndOfPath event subtracts its count, updates the text, shakes the view and
 * vibrates; reaching zero broadcasts EndlessLose.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utilities;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

namespace TeldeVio
{
    public class EndlessHomeBaseHPManager : MonoBehaviour
    {
        public List<GameObject> HeartList;

        public int TotalHP { get; private set; }
        public int CurrentHP { get; private set; }

        public Text hpTxt;

        public ParticleSystem ps;

        private void Start()
        {
            TotalHP = CurrentHP = HeartList.Count;
            hpTxt.text = "x" + CurrentHP;
            EventCenter.Ins.Add<int>(EventType.EndlessEnemyReachedEndOfPath, LoseHeart);
        }

        private void Update()
        {
        }

        /// <summary>
        /// 当玩家生命减少时
        /// </summary>
        /// <param name="count"></param>
        private void LoseHeart(int count)
        {
            // At zero, further hits are ignored, so EndlessLose is broadcast only once.
            if (CurrentHP == 0)
            {
                return;
            }

            // HP is clamped at zero: with 2 HP, a count of 3 gives 0.
            CurrentHP = Mathf.Max(0, CurrentHP - count);
            hpTxt.text = "x" + CurrentHP;

            Singleton<ViewPortAdj>.instance.DOShakePosition();

            MMVibrationManager.Haptic(HapticTypes.HeavyImpact);

            if (CurrentHP == 0)
            {
                EventCenter.Ins.BroadCast(EventType.EndlessLose);
            }
        }
    }
}
