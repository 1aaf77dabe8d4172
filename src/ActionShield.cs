/*
 * Grants shields on a schedule: Start computes one shield value from the caster's current stats,
 * fills ShieldQueue with one entry per timing for the caster, the single target or each living
 * monster of a target list, then notifies the caster's SkillManager. Update applies entries in
 * list order against one running timer. GetTooltip turns the same fields into text.
 */
using UnityEngine;
using System.Collections.Generic;


public class ActionShield : ActionModifier
{
	public float ShieldAmount;
	public float ScaleDefense = 1;
	public float ScaleMagic = 0;
	/// <summary>
	/// Seconds after Start, one queue entry per value and target; each is compared with a
	/// cumulative timer, not with the gap since the previous hit.
	/// </summary>
	public List<float> ShieldTimings;
	public bool ShieldCaster;

	public struct ShieldQueueItem
	{
		public Monster target;
		public float shieldAmount;
		public float shieldTime;
	}

	public List<ShieldQueueItem> ShieldQueue { get; protected set; }

	public int CurrentShield { get; protected set; }

	float timer;

	void Start ()
	{
		CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.Shield;

		ShieldQueue = new List<ShieldQueueItem>();

		float baseShield = CalculateBaseShieldValue(Action.Caster);

		for (int i = 0; i < ShieldTimings.Count; i++)
		{
			if (ShieldCaster)
			{
				AddShieldToQueue(Action.Caster, baseShield, ShieldTimings[i]);
			}
			else if (Action.Target is Monster)
			{
				AddShieldToQueue((Monster)Action.Target, baseShield, ShieldTimings[i]);
			}
			else
			{
				MonsterList targets = (MonsterList)Action.Target;
				for (int j = 0; j < targets.Monsters.Count; j++)
				{
					Monster m = targets.Monsters[j];
					if (!m.IsDead())
					{
						// The stagger uses the list index, dead monsters included: timing 0.5 with
						// three targets where the second is dead queues 0.5 and 0.9.
						AddShieldToQueue(m, baseShield, ShieldTimings[i] + j * 0.2f);
					}
				}
			}
		}

		// Runs after the queue is complete, so the callback sees every entry.
		Action.Caster.SkillManager.OnActionShieldStarted(this);
	}

	public void AddShieldToQueue(Monster target, float shieldAmount, float shieldTime)
	{
		ShieldQueueItem item = new ShieldQueueItem();
		item.target = target;
		item.shieldAmount = shieldAmount;
		item.shieldTime = shieldTime;
		ShieldQueue.Add(item);
	}

	protected float CalculateBaseShieldValue(Monster initiator)
	{
		initiator.CalculateCurrentStats();
		// Example: ShieldAmount 10, ScaleDefense 1, defense 20 and ScaleMagic 0 give 30 before the
		// shield multiplier is applied.
		return (ShieldAmount + ScaleDefense * initiator.CurrentStats.defense + ScaleMagic * initiator.CurrentStats.magic) * initiator.CurrentStats.GetShieldMultiplicator(initiator);
	}

	void Update()
	{
		if (CurrentShield < ShieldQueue.Count)
		{
			timer += Time.deltaTime;
			// Only the entry at CurrentShield is checked, so at most one shield lands per frame,
			// and a later entry waits behind an earlier one that has a larger time.
			ShieldQueueItem item = ShieldQueue[CurrentShield];
			if (timer > item.shieldTime)
			{
				ShieldMonster(item.target, item.shieldAmount);
				CurrentShield++;
			}
		}
	}

	void ShieldMonster(Monster monster, float shieldAmount)
	{
		if (monster.IsKeeperMonster)
		{
			GameController.Instance.Combat.ComboMeter.TriggerHit();
		}

		// Mathf.RoundToInt rounds halves to the even integer, so 12.5 becomes 12.
		monster.AddShield(Action.Caster, Mathf.RoundToInt(shieldAmount));
	}
	
	public string GetTooltip(BaseAction action)
	{
		string result = string.Empty;

		string shieldTimingsAndValues = string.Empty;

		if (action.GetComponent<ActionDamage>() != null)
		{
			// BaseAction.GetTooltip appends damage text before shield text, so this newline
			// separates the two.
			result += "\n";
		}

        // With two timings, ShieldAmount 10 and ScaleDefense 1 this yields "2 x (10 + 100%
        // defense)".
        shieldTimingsAndValues += ShieldTimings.Count + " x ("; 

		if (ShieldAmount > 0)
		{
			shieldTimingsAndValues += GameDefines.FormatTextAsInfo(ShieldAmount.ToString());
			if (ScaleDefense > 0)
			{
				shieldTimingsAndValues += " + " + GameDefines.FormatTextAsInfo((ScaleDefense * 100).ToString() + "%") + " defense";
			}
			if (ScaleMagic > 0)
			{
				shieldTimingsAndValues += " + " + GameDefines.FormatTextAsInfo((ScaleMagic * 100).ToString() + "%") + " magic";
			}
			shieldTimingsAndValues += ")";
		}
		else if (ScaleDefense > 0)
        {
            shieldTimingsAndValues += GameDefines.FormatTextAsInfo((ScaleDefense * 100).ToString() + "%") + " defense)";
		}

		if (ShieldCaster)
		{
			result += string.Format(Utils.LOCA("Shield self for {0}", ELoca.UI), shieldTimingsAndValues);
		}
		else if (action.TargetType == ETargetType.SingleAlly)
		{
			result += string.Format(Utils.LOCA("Shield target for {0}", ELoca.UI), shieldTimingsAndValues);
		}
		else
		{
			result += string.Format(Utils.LOCA("Shield all for {0}", ELoca.UI), shieldTimingsAndValues);
		}
	
		return result;
	}
}
