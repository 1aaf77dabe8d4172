/*
 * At combat start, computes a shield from the owner's stats. It queues the shield as an upkeep
 * trigger on the owner, or on every monster GetAlliedMonsters returns when All is set.
 */
using UnityEngine;

public class ShieldUpkeepTrigger : AbstractUpkeepTrigger
{
    private Monster initiator;
    private int amount;

    public ShieldUpkeepTrigger(Monster initiator, int amount)
    {
        this.initiator = initiator;
        this.amount = amount;
    }

    public override void Execute(Monster monster)
    {
        monster.AddShield(initiator, amount);
    }
}

public class PassiveStartCombatShield : PassiveSkill
{
    public EStat Stat;
    public bool DualStat;
    public EStat SecondaryStat;
    public bool All;
    public float Percent = 1f;

    public override void OnCombatStart(Monster monster)
    {
        // For example, Stat 40 with Percent 0.5 and shield multiplier 1.2 gives 24.
        var amount = Mathf.RoundToInt((float)(monster.GetStat(Stat) * Percent * monster.CurrentStats.GetShieldMultiplicator(monster)));
        if (DualStat)
        {
            // The secondary part skips the shield multiplier, so SecondaryStat 20 at 0.5 adds
            // exactly 10.
            amount += Mathf.RoundToInt(monster.GetStat(SecondaryStat) * Percent);
        }

        if (All)
        {
            var team = GameController.Instance.Combat.GetAlliedMonsters(monster);
            foreach (Monster m in team)
            {
                // Every ally gets the same amount, computed once from the owner's stats.
                m.AddUpkeepTrigger(new ShieldUpkeepTrigger(monster, amount), -1);
            }
        }
        else
        {
            monster.AddUpkeepTrigger(new ShieldUpkeepTrigger(monster, amount), -1);
        }
    }
}
