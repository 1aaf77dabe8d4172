/*
 * Holds a monster's stat values and multipliers as one value type, with lookups by EStat. Getters
 * return 0 and setters do nothing for stats they don't list, and AttackMagic exists only on the
 * setters, where it writes attack and magic together. Damage and DamageReduction map to the same
 * field in both the stat and the multiplier methods. The mutating methods change the instance they
 * run on, so changes to a copy leave the original as it was.
 */
using UnityEngine;

public struct MonsterStats
{
	public int attack;
	public int magic;
	public int defense;
	public int health;
	public int mana;
	public float critChance;
	public float critDamage;
	public int manaRegeneration;

	public float attackMulti;
	public float magicMulti;
	public float defenseMulti;
	public float healthMulti;
	public float manaMulti;
	public float critChanceMulti;
	public float critDamageMulti;
	public float manaRegenerationMulti;

	public float dodgeChance;
	public float damageMultiplicator;
	public float damageReduction;
	public float healMultiplicator;
	public float receiveHealMultiplicator;
	public float shieldMultiplicator;
	public int actionCount;

	public float poisonMultiplicator;
	public float regenMultiplicator;
	public float burnMultiplicator;

	public float ExpMultiplicator;
	public float GoldMultiplicator;
	public float DifficultyRatingBonus;
	public float DefenseBypass;
	public float ChargeMultiplicator;
	
	public float GetShieldMultiplicator(Monster monster)
	{
		float result = shieldMultiplicator;
		if (!monster.IsKeeperMonster)
		{
			// Keeper monsters use the raw value; others scale with level, e.g. level 5 gives 0.8 +
			// 0.4 = 1.2, then 1.8 for a champion.
			result *= (0.8f + monster.Level * 0.08f);
			if (monster.IsChampion)
			{
				result *= 1.5f;
			}
		}
		return result;
	}

	public float GetHealMultiplicator(Monster monster)
	{
		float result = healMultiplicator;
		if (!monster.IsKeeperMonster)
		{
			// Same scheme as shields with a lower base, e.g. level 5 gives 0.4 + 0.4 = 0.8, or 1.2
			// for a champion.
			result *= (0.4f + monster.Level * 0.08f);
			if (monster.IsChampion)
			{
				result *= 1.5f;
			}
		}
		return result;
	}
    
	public float GetStat(EStat stat)
	{
		switch (stat)
		{
			case EStat.Attack:
				return attack;
			case EStat.Magic:
				return magic;
			case EStat.Defense:
				return defense;
			case EStat.Health:
				return health;
			case EStat.Mana:
				return mana;
			case EStat.CritChance:
				return critChance;
			case EStat.CritDamage:
				return critDamage;
			case EStat.ManaRegen:
				return manaRegeneration;
			case EStat.Damage:
				return damageMultiplicator;
			case EStat.DamageReduction:
				return damageReduction;
		}

		return 0;
	}

	public float GetMultiplicator(EStat stat)
	{
		switch (stat)
		{
			case EStat.Attack:
				return attackMulti;
			case EStat.Magic:
				return magicMulti;
			case EStat.Defense:
				return defenseMulti;
			case EStat.Health:
				return healthMulti;
			case EStat.Mana:
				return manaMulti;
			case EStat.CritChance:
				return critChanceMulti;
			case EStat.CritDamage:
				return critDamageMulti;
			case EStat.ManaRegen:
				return manaRegenerationMulti;
			// Returns the same fields as GetStat, so there are no separate multipliers for these
			// two.
			case EStat.Damage:
				return damageMultiplicator;
			case EStat.DamageReduction:
				return damageReduction;
		}

		return 0;
	}

	public void SetStat(EStat stat, float value)
	{
		switch(stat)
		{
			case EStat.Attack:
				// Integer stats drop the fraction by the cast, e.g. 12.9 becomes 12 and -1.5
				// becomes -1.
				attack = (int)value;
				break;
			case EStat.Magic:
				magic = (int)value;
				break;
			case EStat.Defense:
				defense = (int)value;
				break;
			case EStat.Health:
				health = (int)value;
				break;
			case EStat.Mana:
				mana = (int)value;
				break;
			case EStat.CritChance:
				critChance = value;
				break;
			case EStat.CritDamage:
				critDamage = value;
				break;
			case EStat.ManaRegen:
				manaRegeneration = (int)value;
				break;
			case EStat.AttackMagic:
				attack = (int)value;
				magic = (int)value;
				break;
			case EStat.Damage:
				damageMultiplicator = value;
				break;
			case EStat.DamageReduction:
				damageReduction = value;
				break;
		}
	}

	public void IncreaseStat(EStat stat, float value)
	{
		switch (stat)
		{
			// Handled here because GetStat returns 0 for AttackMagic. The default path reads, adds
			// and writes back, so an integer stat drops the fraction of the sum, e.g. attack 10
			// plus 2.7 gives 12.
			case EStat.AttackMagic:
				attack += (int)value;
				magic += (int)value;
				break;
			default:
				SetStat(stat, GetStat(stat) + value);
				break;
		}
	}

	public void SetMultiplicator(EStat stat, float value)
	{
		switch (stat)
		{
			case EStat.Attack:
				attackMulti = value;
				break;
			case EStat.Magic:
				magicMulti = value;
				break;
			case EStat.Defense:
				defenseMulti = value;
				break;
			case EStat.Health:
				healthMulti = value;
				break;
			case EStat.Mana:
				manaMulti = value;
				break;
			case EStat.CritChance:
				critChanceMulti = value;
				break;
			case EStat.CritDamage:
				critDamageMulti = value;
				break;
			case EStat.ManaRegen:
				manaRegenerationMulti = value;
				break;
			case EStat.AttackMagic:
				attackMulti = value;
				magicMulti = value;
				break;
			case EStat.Damage:
				damageMultiplicator = value;
				break;
			case EStat.DamageReduction:
				damageReduction = value;
				break;
		}
	}
}
