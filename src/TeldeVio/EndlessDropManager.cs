using System;
using System.Collections.Generic;
using Core.Utilities;
using Protobuf;
using TowerDefense.Level;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// The boss's drops. At the end of a round a drop may fall (the round's drop rate); it is picked
    /// up when clicked, after its auto-pickup time, or when the level ends. Picked drops are kept
    /// for the run's prop panels; a gold drop also adds its coins to the battle's gold.
    /// </summary>
    public class EndlessDropManager : Singleton<EndlessDropManager>
    {
        /// <summary>
        /// The drop icon, with an EndlessDropReward.
        /// </summary>
        public GameObject DropPrefab;
        public Transform DropParent;

        public event Action<EndlessDrop> ObtainDropEvent;

        private List<EndlessDrop> dropList = new List<EndlessDrop>();
        private List<EndlessDrop> obtainedDropList = new List<EndlessDrop>();
        private Dictionary<int, GameObject> dropObjects = new Dictionary<int, GameObject>();
        private int lastDropId;

        void Start()
        {
            EventCenter.Ins.Add<int, int>(EventID.ROUND_SPAWN_END, OnRoundEnd);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Ins.Remove<int, int>(EventID.ROUND_SPAWN_END, OnRoundEnd);
        }

        /// <summary>
        /// nextRound is the index after the round that ended; the level manager still holds the
        /// ended round's drop rate.
        /// </summary>
        void OnRoundEnd(int level, int nextRound)
        {
            if (UnityEngine.Random.value >= EndlessLevelManager.instance.DropRate)
            {
                return;
            }
            reward dropReward = EndlessPortData.GetDropReward(level, nextRound - 1);
            if (dropReward != null)
            {
                SpawnDrop(dropReward);
            }
        }

        void SpawnDrop(reward dropReward)
        {
            EndlessDrop drop = new EndlessDrop();
            drop.Id = ++lastDropId;
            drop.Reward = dropReward;

            GameObject go = Instantiate(DropPrefab, DropParent);
            EndlessDropReward view = go.GetComponent<EndlessDropReward>();
            drop.AutoPickupTime = view.AutoPickupTime;
            view.DropData = drop;
            view.SetIcon();
            view.PlayParticle();

            dropList.Add(drop);
            dropObjects.Add(drop.Id, go);
        }

        void Update()
        {
            for (int i = dropList.Count - 1; i >= 0; i--)
            {
                EndlessDrop drop = dropList[i];
                drop.ElapsedTime += Time.deltaTime;
                if (drop.ElapsedTime >= drop.AutoPickupTime)
                {
                    PickUp(drop);
                }
            }
        }

        public void OnClickDrop(EndlessDrop drop)
        {
            PickUp(drop);
        }

        public void PickUpAllDrop()
        {
            for (int i = dropList.Count - 1; i >= 0; i--)
            {
                PickUp(dropList[i]);
            }
        }

        /// <summary>
        /// Every drop picked up in this run, in pickup order.
        /// </summary>
        public List<EndlessDrop> GetAllObtainedDrop()
        {
            return obtainedDropList;
        }

        void PickUp(EndlessDrop drop)
        {
            if (drop.IsPickupCompleted)
            {
                return;
            }
            drop.IsPickupCompleted = true;
            dropList.Remove(drop);
            obtainedDropList.Add(drop);
            Destroy(dropObjects[drop.Id]);
            dropObjects.Remove(drop.Id);
            Debug.Log(string.Format("获得掉落：{0} id {1} ×{2}", drop.Reward.type, drop.Reward.id, drop.Reward.count));
            if (drop.Reward.type == CURRENCY.Gold)
            {
                EndlessLevelManager.instance.Currency.AddCurrency(drop.Reward.count);
                EventCenter.Ins.BroadCast(EventType.playGetGoldNum);
            }
            if (ObtainDropEvent != null)
            {
                ObtainDropEvent(drop);
            }
        }
    }
}
