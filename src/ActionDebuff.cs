/*
 * Queues debuffs and applies each one when the timer passes its delay, subject to ApplyChance.
 * With a sibling ActionDamage, every target receives all Debuffs through AddToQueue. Otherwise
 * each debuff goes to one randomly chosen opposing monster that can take it. Update drains due
 * entries through ApplyDebuff, and GetTooltip describes whichever path the action takes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionDebuff : ActionModifier
{
    public List<BuffManager.DebuffType> Debuffs;
    public float ApplyDelay;
    public float ApplyChance = 1f;
    protected float timer;
    protected List<QueueEntry> queue = new List<QueueEntry>();
    protected struct QueueEntry
    {
        public BuffManager.DebuffType debuffType;
        public Monster target;
        public float timer;
    }

    void Start()
    {
        if (GetComponent<ActionDamage>() != null)
        {
            AddQueueEntryPerTarget(AddToQueue, ApplyDelay);
        }
        else
        {
            for (int i = 0; i < Debuffs.Count; i++)
            {
                // select random target for the debuff

                Monster target = null;
                float maxRandomValue = -1;
                List<Monster> monsters = CombatController.Instance.GetOppositeMonsters(Action.Caster);
                foreach (Monster monster in monsters)
                {
                    if(monster.BuffManager.CanApplyDebuff(Debuffs[i]))
                    {
                        // Every eligible monster draws a roll and the highest wins, which is an
                        // even pick among them; with none eligible, the debuff is dropped.
                        float rnd = Random.Range(0f, 1f);
                        if (rnd > maxRandomValue)
                        {
                            target = monster;
                            maxRandomValue = rnd;
                        }
                    }
                }
                if (target != null)
                {
                    ActionDebuff.QueueEntry queueEntry;
                    queueEntry.debuffType = Debuffs[i];
                    queueEntry.target = target;
                    // Debuffs are staggered 0.5 seconds by index, so with ApplyDelay 1 the third
                    // one lands at 2.
                    queueEntry.timer = ApplyDelay + (i * 0.5f);
                    queue.Add(queueEntry);
                }
            }
        }
    }

    private void AddToQueue(Monster monster, float timer)
    {
        for (int i = 0; i < Debuffs.Count; i++)
        {
            ActionDebuff.QueueEntry queueEntry;
            queueEntry.debuffType = Debuffs[i];
            queueEntry.target = monster;
            // Debuffs on one monster are spaced 0.5 seconds apart from the per-target delay.
            queueEntry.timer = timer + (i * 0.5f);
            queue.Add(queueEntry);
        }
    }

    void Update()
    {
        timer += Time.deltaTime;

        // Iterating backward keeps RemoveAt from skipping entries.
        for (int i = queue.Count - 1; i >= 0; i--)
        {
            if (timer > queue[i].timer)
            {
                ApplyDebuff(queue[i].target, queue[i].debuffType);
                queue.RemoveAt(i);
            }
        }
    }

    protected void ApplyDebuff(Monster monster, BuffManager.DebuffType debuffType)
    {
        // Range includes 1, so ApplyChance 1 never skips. A roll above ApplyChance drops the
        // debuff without any hook.
        if (Random.Range(0f, 1f) > ApplyChance)
        {
            return;
        }

        // The skill hook fires only for an applicable debuff, while AddDebuff is still called and
        // left to the BuffManager.
        if (monster.BuffManager.CanApplyDebuff(debuffType))
        {
            Action.Caster.SkillManager.OnApplyDebuffToEnemy(Action.Caster, Action, monster, debuffType);
        }
        monster.BuffManager.AddDebuff(debuffType);
    }

    public string GetTooltip(BaseAction action)
    {
        string plus;
        string debuffName = string.Empty;
        if (action.TargetType == ETargetType.AllEnemies)
        {
            // A comma continues the damage tooltip's hits all enemies line, while single-target
            // actions start a new line.
            plus = ", ";
        }
        else
        {
            plus = "\n";
        }
        for (int i = 0; i < Debuffs.Count; i++)
        {
            if (i > 0 && i == Debuffs.Count - 1)
            {
                debuffName += " & ";
            }
            else if (i > 0)
            {
                debuffName += ", ";
            }
            debuffName += GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(Debuffs[i]));
        }
        if (Debuffs.Count > 1)
        {
            debuffName += " (" + Utils.LOCA("Debuffs", ELoca.UI) + ")";
        }
        else
        {
            debuffName += " (" + Utils.LOCA("Debuff", ELoca.UI) + ")";
        }

        // The wording follows the path Start takes: without damage the debuff goes to a random
        // enemy, and a chance below 1 is shown as a percentage.
        if (GetComponent<ActionDamage>() == null)
        {
            plus += string.Format(Utils.LOCA("applies {0} to a random enemy", ELoca.UI), debuffName);
        }
        else if (ApplyChance < 1)
        {
            plus += string.Format(Utils.LOCA("{0} chance to apply {1}", ELoca.UI), GameDefines.FormatTextAsInfo((ApplyChance * 100) + "%"), debuffName);
        }
        else
        {
            plus += string.Format(Utils.LOCA("applies {0}", ELoca.UI), debuffName);
        }
        plus += ".";

        return plus;
    }
}
