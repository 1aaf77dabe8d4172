/*
 * Queues buffs for the action's targets with per-target and per-buff delays, then applies each
 * entry once the timer passes it. Start fills the queue and notifies the caster's SkillManager and
 * every living ally. Update drains due entries through ApplyBuff, which adds the buff, fires the
 * caster's OnApplyBuff hook and advances the combo meter for keeper monsters. GetTooltip describes
 * the same fields without touching the queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionBuff : ActionModifier
{
    public List<BuffManager.BuffType> Buffs;
    public float ApplyDelay;
    public bool RandomBuff = false;
    protected float timer;

    public int SecondaryBuffCount = 3;

    void Start()
    {
        // Queue is only created here, so AddToQueue must not run before Start.
        Queue = new List<QueueEntry>();
        CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.Buffs;
        if (Action.TargetType == ETargetType.Self)
        {
            if (RandomBuff)
            {
                // The Agility type is only a placeholder, because with RandomBuff set ApplyBuff
                // replaces it with whatever AddRandomBuff picks.
                AddToQueue(Action.Caster, ApplyDelay, BuffManager.BuffType.Agility);
            }
            else
            {
                for (int i = 0; i < Buffs.Count; i++)
                {
                    // Buffs on one target are spaced 0.5 seconds apart after ApplyDelay.
                    AddToQueue(Action.Caster, ApplyDelay + (i * 0.5f), Buffs[i]);
                }
            }
        }
        else if (Action.Target is Monster)
        {
            for (int i = 0; i < Buffs.Count; i++)
            {
                AddToQueue((Monster)Action.Target, ApplyDelay + (i * 0.5f), Buffs[i]);
            }
        }
        else
        {
            MonsterList targets = (MonsterList)Action.Target;
            int counter = 0;
            for (int i = 0; i < targets.Monsters.Count; i++)
            {
                Monster target = targets.Monsters[i];
                if (!target.IsDead())
                {
                    for (int k = 0; k < Buffs.Count; k++)
                    {
                        // The first buff goes to every living monster. The others do too when
                        // SecondaryBuffCount is 3; otherwise only a chosen few get them.
                        if (k == 0 || SecondaryBuffCount == 3)
                        {
                            // Monsters are staggered by 0.1 seconds per list index, dead ones
                            // included, on top of the 0.5 second per-buff spacing, so index 2 with
                            // buff 1 lands at ApplyDelay + 0.7.
                            AddToQueue(target, ApplyDelay + (i * 0.1f) + (k * 0.5f), Buffs[k]);
                        }
                        else if (target.BuffManager.CanApplyBuff(Buffs[k]) && Random.Range(0f, 1f) < ((float)SecondaryBuffCount - counter) / (targets.Monsters.Count - i))
                        {
                            // This is selection sampling: the chance is remaining picks over
                            // remaining monsters. With SecondaryBuffCount 1 and three monsters the
                            // tries are 1/3, 1/2, then 1/1, giving exactly one pick when all are
                            // alive and eligible and there is one secondary buff, since counter is
                            // shared by all later buffs.
                            AddToQueue(target, ApplyDelay + (i * 0.1f) + (k * 0.5f), Buffs[k]);
                            counter++;
                        }
                    }
                }
            }
        }
        Action.Caster.SkillManager.OnActionBuffStarted(this);

        List<Monster> allies = CombatController.Instance.GetAlliedMonsters(Action.Caster);
        foreach (Monster ally in allies)
        {
            if (!ally.IsDead())
            {
                ally.SkillManager.OnAllyActionBuffStarted(this);
            }
        }
    }

    public void AddToQueue(Monster monster, float timer, BuffManager.BuffType buffType)
    {
        QueueEntry queueEntry;
        queueEntry.buffType = buffType;
        queueEntry.target = monster;
        queueEntry.timer = timer;
        Queue.Add(queueEntry);
    }

    void Update()
    {
        timer += Time.deltaTime;

        // Iterating backward keeps RemoveAt from shifting entries still to be checked.
        for (int i = Queue.Count - 1; i >= 0; i--)
        {
            if (timer > Queue[i].timer)
            {
                ApplyBuff(Queue[i].target, Queue[i].buffType);
                Queue.RemoveAt(i);
            }
        }
    }

    protected void ApplyBuff(Monster monster, BuffManager.BuffType buffType)
    {
        if (RandomBuff)
        {
            // The picked type overwrites buffType so the OnApplyBuff hook reports the buff
            // actually added.
            buffType = monster.BuffManager.AddRandomBuff();
        }
        else
        {
            monster.BuffManager.AddBuff(buffType);
        }

        Action.Caster.SkillManager.OnApplyBuff(monster, buffType);

        // Only buffs on keeper monsters feed the combo meter, which Start switched to buff mode.
        if (monster.IsKeeperMonster)
        {
            CombatController.Instance.ComboMeter.TriggerHit();
        }
    }

    public System.Collections.Generic.List<ActionBuff.QueueEntry> Queue
    {
        get;
        protected set;
    }
    public struct QueueEntry
    {
        public BuffManager.BuffType buffType;
        public Monster target;
        public float timer;
    }

    public string GetTooltip(BaseAction action)
    {
        string tooltip = string.Empty;
        // A leading newline puts this text below the line of a damage, shield or heal component on
        // the same action.
        if (action.GetComponent<ActionDamage>() != null || action.GetComponent<ActionShield>() != null || action.GetComponent<ActionHeal>() != null)
        {
            tooltip += "\n";
        }
        string buffName = string.Empty;
        if (RandomBuff)
        {
            buffName = Utils.LOCA("a random buff", ELoca.UI);
        }
        else
        {
            if (action.TargetType == ETargetType.SingleAlly || SecondaryBuffCount == 3)
            {
                for (int i = 0; i < Buffs.Count; i++)
                {
                    // Names are joined as A, B & C, with an ampersand before the last name and
                    // commas before the others.
                    if (i > 0 && i == Buffs.Count - 1)
                    {
                        buffName += " & ";
                    }
                    else if (i > 0)
                    {
                        buffName += ", ";
                    }
                    buffName += GameDefines.FormatTextAsInfo(BuffManager.GetBuffName(Buffs[i]));
                }
                if (Buffs.Count > 1)
                {
                    buffName += " (" + Utils.LOCA("Buffs", ELoca.UI) + ")";
                }
                else
                {
                    buffName += " (" + Utils.LOCA("Buff", ELoca.UI) + ")";
                }
            }
            else
            {
                // With limited secondary buffs on a group, only the first buff is named here, and
                // the second gets its own line below.
                buffName += GameDefines.FormatTextAsInfo(BuffManager.GetBuffName(Buffs[0])) + " (" + Utils.LOCA("Buff", ELoca.UI) + ")";
            }
        }

        if (action.TargetType == ETargetType.AllAllies)
        {
            tooltip += string.Format(Utils.LOCA("Applies {0} to whole team", ELoca.UI), buffName);
        }
        else
        {
            if (action.GetComponent<ActionDamage>() != null)
            {
                tooltip += string.Format(Utils.LOCA("Applies {0} to itself", ELoca.UI), buffName);
            }
            else
            {
                tooltip += string.Format(Utils.LOCA("Applies {0}", ELoca.UI), buffName);
            }
        }
        tooltip += ".";

        if (action.TargetType == ETargetType.AllAllies && SecondaryBuffCount < 3)
        {
            tooltip += "\n";
            // Buffs[1] is the secondary buff, so this branch needs at least two Buffs.
            buffName = GameDefines.FormatTextAsInfo(BuffManager.GetBuffName(Buffs[1])) + " (" + Utils.LOCA("Buff", ELoca.UI) + ")";
            if (SecondaryBuffCount == 1)
            {
                tooltip += string.Format(Utils.LOCA("Applies {0} to a random monster.", ELoca.UI), buffName);
            }
            else
            {
                tooltip += string.Format(Utils.LOCA("Applies {0} to two random monsters.", ELoca.UI), buffName);
            }
        }

        return tooltip;
    }
}
