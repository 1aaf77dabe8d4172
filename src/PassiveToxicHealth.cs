/*
 * On the owner's upkeep, counts living enemies that have Poison. If there is at least one, it
 * queues a self-heal trigger worth HealValue of max health per poisoned enemy.
 */
using UnityEngine;

public class ToxicHealthUpkeepTrigger : AbstractUpkeepTrigger
{
    private int amount;

    public ToxicHealthUpkeepTrigger(int amount)
    {
        this.amount = amount;
    }

    public override void Execute(Monster monster)
    {
        monster.Heal(monster, this.amount, true, false, false);
        monster.UpkeepTriggerDelay = 0.5f;
    }
}

public class PassiveToxicHealth : PassiveSkill
{
    public float HealValue = 0.15f;

    public override void OnMonsterUpkeep(Monster monster)
    {
        if (monster.IsDead())
        {
            return;
        }
        // This counts poisoned enemies, not Poison stacks.
        var stacks = 0;
        foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!enemy.IsDead() && enemy.BuffManager.HasDebuff(BuffManager.DebuffType.Poison))
            {
                stacks++;
            }
        }
        if (stacks > 0)
        {
            // For example, two poisoned enemies with 200 max health, 0.15 and a multiplier of 1
            // heal 60.
            monster.AddUpkeepTrigger(new ToxicHealthUpkeepTrigger(Mathf.RoundToInt(monster.MaxHealth * HealValue * stacks * monster.CurrentStats.healMultiplicator)), -1);
        }
    }
}
