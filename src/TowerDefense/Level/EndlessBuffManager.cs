/*
 * Keeps the buffs active in endless mode. Once-only buffs act at once when added, granting
 * currency or placing a random tower (with currency as the fallback), while every other buff is
 * stored in BuffList. UpdateBuffList ages the limited-wave buffs and drops them once they have run
 * their waves. GetBuffListByEffectType filters the stored buffs by effect type and target.
 */
using System.Collections.Generic;
using TeldeVio;
using UnityEngine;

namespace TowerDefense.Level;

public class EndlessBuffManager : Core.Utilities.Singleton<EndlessBuffManager>
{
	public List<EndlessBuffConfig> BuffList;

	protected override void Awake()
	{
		base.Awake();
		BuffList = new List<EndlessBuffConfig>();
	}

	public void AddBuff(EndlessBuffConfig buff)
	{
		if (buff.LifeCycleType == EndlessBuffLifeCycleType.Once)
		{
			switch (buff.EffectType)
			{
			case EndlessBuffEffectType.Gold:
				Core.Utilities.Singleton<EndlessLevelManager>.instance.Currency.AddCurrency((int)buff.Config.buff_effect[1]);
				break;
			case EndlessBuffEffectType.ObtainTower:
			{
				bool withinSkillTowerTime = Core.Utilities.Singleton<EndlessUIStart>.instance.GameStartTime <= EndlessRandomTower.SKILL_TOWER_TIME;
				Towers.Tower randomTower = Core.Utilities.Singleton<EndlessRandomTower>.instance.GetRandomTower(withinSkillTowerTime ? EFeatureTower.Skill_Fire : EFeatureTower.NULL);
				// The tower slot is buff_effect[1] minus one; if placement fails, buff_effect[2]
				// is paid out as currency instead.
				if (!Core.Utilities.Singleton<EndlessRandomTower>.instance.RandomPlaceTower(randomTower, (int)buff.Config.buff_effect[1] - 1, 0, -1, -1))
				{
					Core.Utilities.Singleton<EndlessLevelManager>.instance.Currency.AddCurrency((int)buff.Config.buff_effect[2]);
				}
				break;
			}
			}
		}
		else
		{
			BuffList.Add(buff);
		}
	}

	public void RemoveBuff(EndlessBuffConfig buff)
	{
		BuffList.Remove(buff);
	}

	public void UpdateBuffList(int waves = 1)
	{
		for (int count = BuffList.Count, i = 0; i < count; i++)
		{
			if (BuffList[i].LifeCycleType == EndlessBuffLifeCycleType.LimitedWave)
			{
				BuffList[i].ElapsedEffectWaves += waves;
				if (BuffList[i].ElapsedEffectWaves >= BuffList[i].TotalEffectWaves)
				{
					// Removing shifts later buffs down one index, so count is refreshed and i
					// stepped back to check the buff that moved into slot i.
					BuffList.Remove(BuffList[i]);
					count = BuffList.Count;
					i--;
				}
			}
		}
	}

	public List<EndlessBuffConfig> GetBuffListByEffectType(EndlessBuffEffectType type, int id)
	{
		List<EndlessBuffConfig> list = new List<EndlessBuffConfig>();
		// The element is the id divided by 10000 and floored, e.g. id 23005 gives element 2.
		int element = (int)Mathf.Floor(id / 10000f);
		for (int i = 0; i < BuffList.Count; i++)
		{
			if (BuffList[i].EffectType != type)
			{
				continue;
			}
			bool matches = false;
			switch (BuffList[i].UseTarget)
			{
			case EndlessBuffUseTarget.All:
				matches = true;
				break;
			// Element buffs compare target_type[1] with the derived element, while Designated
			// buffs compare it with the full id.
			case EndlessBuffUseTarget.Element:
				matches = element == BuffList[i].Config.target_type[1];
				break;
			case EndlessBuffUseTarget.Designated:
				matches = id == BuffList[i].Config.target_type[1];
				break;
			}
			if (matches)
			{
				list.Add(BuffList[i]);
			}
		}
		return list;
	}
}
