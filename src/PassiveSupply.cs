/*
 * On the owner's upkeep, queues heal triggers that run later through the upkeep system. It queues
 * one on the owner, or with AllAllies one on each living ally. The amount is fixed when queued,
 * using the owner's healMultiplicator. The healed monster's regenMultiplicator is applied only
 * when the trigger runs.
 */
using UnityEngine;

public class HealUpkeepTrigger : AbstractUpkeepTrigger
{
    private int amount;
    private Monster caster;

    public HealUpkeepTrigger(int amount, Monster caster)
    {
        this.amount = amount;
        this.caster = caster;
    }

    public override void Execute(Monster monster)
    {
        monster.Heal(caster, Mathf.RoundToInt(this.amount * monster.CurrentStats.regenMultiplicator), true, false, false);
        monster.UpkeepTriggerDelay = 0.5f;
    }
}

public class PassiveSupply : PassiveSkill
{
    public ETargetType TargetType;
    public EMonsterType MonsterType;
    public float HealValue = 0.1f;
    public bool BaseOnOwnHealth = true;

    public override void OnMonsterUpkeep(Monster monster)
    {
        // MonsterType is checked against the owner, not the targets, so a mismatch means nobody is
        // healed.
        if (MonsterType == EMonsterType.Any || MonsterType == monster.MonsterType)
        {
            if (TargetType == ETargetType.AllAllies)
            {
                foreach (Monster m in CombatController.Instance.GetAlliedMonsters(monster))
                {
                    if (!m.IsDead())
                    {
                        // With BaseOnOwnHealth every ally's heal uses the owner's max health;
                        // otherwise each ally's own is used. HealValue 0.1 on 300 max health gives
                        // 30 before multipliers.
                        var baseHealth = (BaseOnOwnHealth ? monster.MaxHealth : m.MaxHealth);
                        m.AddUpkeepTrigger(new HealUpkeepTrigger(Mathf.RoundToInt(baseHealth * HealValue * monster.CurrentStats.healMultiplicator), monster), -1);
                    }
                }
            }
            else
            {
                // Any TargetType other than AllAllies heals only the owner.
                monster.AddUpkeepTrigger(new HealUpkeepTrigger(Mathf.RoundToInt(monster.MaxHealth * HealValue * monster.CurrentStats.healMultiplicator), monster), -1);
            }
        }
    }
}
