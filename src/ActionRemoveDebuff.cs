/*
 * Removes Count random debuffs from each living target, one every 0.3 s, after Delay. Targets are
 * staggered by 0.1 s in living order. Combo handling is left to ActionHeal when one sits on the
 * same action.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionRemoveDebuff : ActionModifier
{
    #region Fields

    public int Count;
    public float Delay;

    private List<QueueEntry> queue = new List<QueueEntry>();
    private float timer;

    #endregion Fields

    #region Methods

    // Use this for initialization
    private void Start()
    {
        // Example: Delay 0.5, Count 2 and two living targets queue removals at 0.5, 0.8, 0.6 and
        // 0.9 s.
        AddQueueEntryPerTarget(AddToQueue, Delay, 0.1f);
        if (Action.GetComponent<ActionHeal>() == null)
        {
            CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.RemoveDebuff;
        }
    }

    private void AddToQueue(Monster monster, float timer)
    {
        for (int i = 0; i < Count; i++)
        {
            QueueEntry entry = new QueueEntry();
            entry.target = monster;
            entry.timer = timer + i * .3f;
            queue.Add(entry);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        timer += Time.deltaTime;
        // Iterating backward lets RemoveAt drop fired entries without skipping the next one.
        for (int i = queue.Count - 1; i >= 0; i--)
        {
            if (timer > queue[i].timer)
            {
                RemoveDebuff(queue[i].target);
                queue.RemoveAt(i);
            }
        }
    }

    private void RemoveDebuff(Monster monster)
    {
        monster.BuffManager.RemoveRandomDebuff();

        if (Action.GetComponent<ActionHeal>() == null && monster.IsKeeperMonster)
        {
            CombatController.Instance.ComboMeter.TriggerHit();
        }
    }

    public string GetTooltip(BaseAction action)
    {
        string tooltip = string.Empty;
        // A leading line break separates this text from the heal tooltip that comes before it.
        if (Action.GetComponent<ActionHeal>() != null)
        {
            tooltip += "\n";
        }

        if (Action.TargetType == ETargetType.AllAllies)
        {
            if (Count == 1)
            {
                tooltip += string.Format(Utils.LOCA("Removes {0} Debuff from all allies", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString()));
            }
            else
            {
                tooltip += string.Format(Utils.LOCA("Removes {0} Debuffs from all allies", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString()));
            }
        }
        else
        {
            if (Count == 1)
            {
                tooltip += string.Format(Utils.LOCA("Removes {0} Debuff", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString()));
            }
            else
            {
                tooltip += string.Format(Utils.LOCA("Removes {0} Debuffs", ELoca.UI), GameDefines.FormatTextAsInfo(Count.ToString()));
            }
        }
        return tooltip;
    }

    #endregion Methods

    protected struct QueueEntry
    {
        #region Fields

        public Monster target;
        public float timer;

        #endregion Fields
    }
}
