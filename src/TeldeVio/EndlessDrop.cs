/*
 * Data for one dropped reward: its id, the reward, the time until auto pickup, the time elapsed
 * and a pickup flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using MoreMountains.NiceVibrations;

namespace TeldeVio
{
    public class EndlessDrop
    {
        public int Id;
        public reward Reward;
        public float AutoPickupTime;
        public float ElapsedTime;
        public bool IsPickupCompleted;
    }
}
