/*
 * Tracks the buffs the player picks and sends each one to a handler object chosen by its effect
 * type. EndlessBuffManager keeps every active buff in one list. It also adds each buff to the
 * matching EndlessBuff subclass's own list before calling that handler's Handle. Removal takes the
 * buff out of both lists and calls LoseEffect. Subclasses read their own list to compute stat
 * changes, using IsEffective to decide whether a buff applies to a given gem, and UpdateBuffList
 * ages the wave-limited buffs.
 */
using System.Collections.Generic;
using Core.Utilities;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// buff基类
    /// </summary>
    public class EndlessBuff
    {
        // 已获得的该类型buff列表
        public List<EndlessBuffConfig> BuffList;
        public EndlessBuff()
        {
            BuffList = new List<EndlessBuffConfig>();
        }
        // 处理buff效果
        public virtual void Handle()
        {
        }
        // buff丢失时
        public virtual void LoseEffect()
        {
        }
        // 效果是否生效
        protected bool IsEffective(EndlessBuffConfig buffData, int gemId)
        {
            bool isEffective = false;
            switch (buffData.UseTarget)
            {
                // 全体
                case EndlessBuffUseTarget.All:
                    isEffective = true;
                    break;
                // 宝石属性
                case EndlessBuffUseTarget.Element:
                    // Gem ids other than the three listed keep element 0, so they match only a
                    // buff whose target_type[1] is 0.
                    int element = 0;
                    if (gemId == 101){
                        element = 1;
                    }
                    else if (gemId == 105){
                        element = 2;
                    }
                    else if (gemId == 109){
                        element = 3;
                    }
                    isEffective = element == buffData.Config.target_type[1];
                    break;
                // 指定宝石
                case EndlessBuffUseTarget.Designated:
                    isEffective = gemId == buffData.Config.target_type[1];
                    break;
            }
            return isEffective;
        }
    }
    /// <summary>
    /// buff管理类
    /// </summary>
    public class EndlessBuffManager : Singleton<EndlessBuffManager>
    {
        /// <summary>
        /// Every active buff of any type; each handler's BuffList is a subset of this one.
        /// </summary>
        public List<EndlessBuffConfig> BuffList;

        // buff的实例对象，对应技能种类
        List<EndlessBuff> instanceList;

        // Use this for initialization
        void Start()
        {
            BuffList = new List<EndlessBuffConfig>();
            
            // Indexed by effect type value minus one, so the order here must follow the
            // EndlessBuffEffectType values.
            instanceList = new List<EndlessBuff> {
                new EndlessBuff(),
                new GoldAdd(),
                new ObtainTower(),
                new DecreaseTowerAttackCD(),
                new CritProbabilityAdd(),
                new CritDamageAdd(),
                new CritBulletAdd(),
                new SlowDown(),
                new FireRateAdd(),
                new SkillLevelUp(),
                new DecreaseWoodChargeTime()
            };
        }

        // 添加buff
        public void AddBuff(EndlessBuffConfig buff)
        {
            // A positive get_times limits picks: with get_times 2, the first pick leaves
            // SelectCount at 1 and the second reaches 2 and takes the buff out of the pool. A
            // get_times of 0 or less never removes it.
            Debug.Log(string.Format("--- 获得buff：id {0}, name：{1} description：{2} ---", buff.Config.id, buff.Config.name, buff.Config.brief));
            // 次数+1
            buff.SelectCount++;
            // 可选次数为0 或者 选择次数大于等于总选择次数，就移除掉
            if (buff.Config.get_times > 0 && buff.SelectCount >= buff.Config.get_times)
            {
                EndlessBuffData.RemoveFromBuffPool(buff.Config.id);
            }
            // 满足效果类型，添加buff，处理函数
            BuffList.Add(buff);

            EndlessBuff instance = GetBuffInstanceByType(buff.EffectType);
            if (instance != null)
            {
                // The buff is in the handler's list before Handle runs, which lets handlers such
                // as GoldAdd read the last entry.
                instance.BuffList.Add(buff);
                instance.Handle();
                // 如果buff生命周期为即刻生效，则马上删除
                if (buff.LifeCycleType == EndlessBuffLifeCycleType.Once)
                {
                    // A Once buff leaves both lists right after its effect is applied, and
                    // RemoveBuff also calls LoseEffect; removing it here first makes RemoveBuff's
                    // own removal from the handler list find nothing.
                    instance.BuffList.Remove(buff);
                    RemoveBuff(buff);
                }
            }
        }
        // 移除buff
        public void RemoveBuff(EndlessBuffConfig buff)
        {
            // The handler sees the reduced list when LoseEffect runs. An effect type with no
            // handler only leaves this global list.
            BuffList.Remove(buff);
            EndlessBuff instance = GetBuffInstanceByType(buff.EffectType);
            instance?.BuffList.Remove(buff);
            instance?.LoseEffect();
        }
        // 更新buff列表
        public void UpdateBuffList(int waves = 1)
        {
            // count caches the list size and is refreshed after each removal. j-- revisits the slot the
            // next buff shifted into, so none is skipped.
            for (int count = BuffList.Count, j = 0; j < count; j++)
            {
                // 过滤掉有效波数生命周期的buff
                if (BuffList[j].LifeCycleType == EndlessBuffLifeCycleType.LimitedWave)
                {
                    // With TotalEffectWaves 3 and one call per wave, the buff is removed on the
                    // third call.
                    BuffList[j].ElapsedEffectWaves += waves;
                    // 如果持续时间到了，则移除掉
                    if (BuffList[j].ElapsedEffectWaves >= BuffList[j].TotalEffectWaves)
                    {
                        RemoveBuff(BuffList[j]);
                        count = BuffList.Count;
                        j--;
                    }
                }
            }

            // Broadcast after every update, even when no buff expired.
            EventCenter.Ins.BroadCast(EventDefine.UpdateEndlessLife);
        }
        // 获取buff列表通过效果类型
        public List<EndlessBuffConfig> GetBuffListByEffectType(EndlessBuffEffectType type, int id)
        {
            List<EndlessBuffConfig> buffList = new List<EndlessBuffConfig>();
            // Element here is the id divided by 10000 and floored, e.g. id 20315 gives 2, while
            // Designated compares the whole id.
            var element = Mathf.Floor(id / 10000f);
            // 遍历列表，找出满足效果类型的buff，为了减少麻烦添加在BuffList中
            for (int i = 0; i < BuffList.Count; i++)
            {
                if (BuffList[i].EffectType == type)
                {
                    bool isEffective = false;
                    switch (BuffList[i].UseTarget)
                    {
                        // 全体
                        case EndlessBuffUseTarget.All:
                            isEffective = true;
                            break;
                        // 宝石属性
                        case EndlessBuffUseTarget.Element:
                            isEffective = element == BuffList[i].Config.target_type[1];
                            break;
                        // 指定宝石
                        case EndlessBuffUseTarget.Designated:
                            isEffective = id == BuffList[i].Config.target_type[1];
                            break;
                    }
                    if (isEffective)
                    {
                        buffList.Add(BuffList[i]);
                    }
                }
            }

            return buffList;
        }
        // 获取buff实例
        public EndlessBuff GetBuffInstanceByType(EndlessBuffEffectType type)
        {
            // Value 1 maps to the plain EndlessBuff at index 0 and value 3 to ObtainTower at index
            // 2; values past the list end return null, which AddBuff and RemoveBuff skip.
            if((int)type - 1 >= instanceList.Count)
            {
                return null;
            }
            return instanceList[(int)type - 1];
        }
    }
}
