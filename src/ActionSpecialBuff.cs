/*
 * Queues one timed entry per target through the inherited AddQueueEntryPerTarget. A shared timer
 * then applies the special buff to each entry whose time has passed, subject to a random roll.
 * GetTooltip describes the chance or the stack count.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionSpecialBuff : ActionModifier
{
	public BuffManager.ESpecialBuff Buff;
	public int StackCount = 1;
	public float ApplyChance = 1f;

	public float ApplyDelay;

	protected struct QueueEntry
	{
		public Monster target;
		public float timer;
	}

	List<QueueEntry> queue = new List<QueueEntry>();

	float timer;

	void Start()
	{
		AddQueueEntryPerTarget(AddToQueue, ApplyDelay, 0.1f);
	}

	void AddToQueue(Monster monster, float timer)
	{
		QueueEntry entry;
		entry.target = monster;
		entry.timer = timer;
		queue.Add(entry);
	}

	void Update()
	{
		timer += Time.deltaTime;

		// Walks backwards so RemoveAt does not shift unvisited entries; several entries can fire
		// in the same frame.
		for (int i = queue.Count - 1; i >= 0; i--)
		{
			if (timer > queue[i].timer)
			{
				ApplyBuff(queue[i].target);
				queue.RemoveAt(i);
			}
		}
	}

	void ApplyBuff(Monster monster)
	{
		// The roll lies in [0, 1], so ApplyChance 1 never skips, and 0.3 applies about 30% of the
		// time.
		if (Random.Range(0f, 1f) > ApplyChance)
		{
			return;
		}

		monster.BuffManager.AddSpecialBuff(Buff, StackCount, true);
	}

	public string GetTooltip(BaseAction action)
	{
		SpecialBuff sb = BuffManager.CreateSpecialBuff(Buff);
		string tooltip = string.Empty;
		if (action.TargetType == ETargetType.AllEnemies)
		{
			tooltip = ", ";
		}
		else
		{
			tooltip = "\n";
		}

		// Chance text takes priority over stack count: ApplyChance 0.5 with StackCount 3 still
		// reads "a stack".
		if (ApplyChance < 1)
		{
			tooltip += string.Format(Utils.LOCA("{0} chance to apply a stack of {1}", ELoca.UI), GameDefines.FormatTextAsInfo(ApplyChance * 100 + "%"), sb.Name);
		}
		else if (StackCount > 1)
		{
			tooltip += string.Format(Utils.LOCA("applies {0} stacks of {1}", ELoca.UI), StackCount, sb.Name);
		}
		else
		{
			tooltip += string.Format(Utils.LOCA("applies a stack of {0}", ELoca.UI), sb.Name);
		}

		tooltip += ".";

		return tooltip;
	}
}
