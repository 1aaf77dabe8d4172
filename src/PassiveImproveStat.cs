using UnityEngine;

/// <summary>
/// Raises one stat by Amount. Base stats (attack, magic, defense, health, mana) gain base points,
/// which show as bonus bars in the base stats view; other stats are raised on the current stats,
/// e.g. 0.05 crit chance.
/// </summary>
public class PassiveImproveStat : PassiveSkill
{
	public EStat Stat;
	public float Amount = 1f;

	public bool IsBaseStat()
	{
		return Stat == EStat.Attack || Stat == EStat.Magic || Stat == EStat.Defense || Stat == EStat.Health || Stat == EStat.Mana;
	}

	public override void OnCalculateBaseStats(Monster monster)
	{
		if (!IsBaseStat())
			return;

		MonsterBaseStats stats = monster.CalculatedBaseStats;
		int amount = Mathf.RoundToInt(Amount);
		switch (Stat)
		{
			case EStat.Attack:
				stats.attack += amount;
				break;
			case EStat.Magic:
				stats.magic += amount;
				break;
			case EStat.Defense:
				stats.defense += amount;
				break;
			case EStat.Health:
				stats.health += amount;
				break;
			case EStat.Mana:
				stats.mana += amount;
				break;
		}
		monster.CalculatedBaseStats = stats;
	}

	public override void OnCalculateStats(Monster monster)
	{
		if (IsBaseStat())
			return;

		MonsterStats stats = monster.CurrentStats;
		stats.IncreaseStat(Stat, Amount);
		monster.CurrentStats = stats;
	}
}
