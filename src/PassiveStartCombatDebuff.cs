/*
 * At combat start, picks one enemy of the owner and queues an upkeep trigger on it. When the
 * trigger runs, it applies Debuff and reports it through the owner's skill manager. Enemies whose
 * pending triggers for this debuff already reach its max stack count are skipped. This lets
 * several copies of the passive spread across enemies instead of stacking past the cap.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartDebuffUpkeepTrigger : AbstractUpkeepTrigger
{
    /// <summary>
    /// Public so that later selections can count pending triggers for the same debuff.
    /// </summary>
    public BuffManager.DebuffType Debuff { get; protected set; }

    private Monster applier;

    public StartDebuffUpkeepTrigger(BuffManager.DebuffType debuff, Monster applier)
    {
        Debuff = debuff;
        this.applier = applier;
    }

    public override void Execute(Monster monster)
    {
        monster.BuffManager.AddDebuff(Debuff);
        // The action is null because the debuff comes from upkeep, so hooks like
        // PassiveProliferate that need an action add nothing.
        applier.SkillManager.OnApplyDebuffToEnemy(applier, null, monster, Debuff);
    }
}

public class PassiveStartCombatDebuff : PassiveSkill
{
    public BuffManager.DebuffType Debuff;
    protected List<BuffManager.DebuffType> overlayDebuffs = new List<BuffManager.DebuffType>();

    public override List<BuffManager.DebuffType> GetOverlayDebuffs()
    {
        // Filled on the first call, so the list keeps the Debuff value it had then.
        if (overlayDebuffs.Count == 0) overlayDebuffs.Add(Debuff);
        return overlayDebuffs;
    }

    public override void OnCombatStart(Monster monster)
    {
        List<Monster> enemies = GameController.Instance.Combat.GetOppositeMonsters(monster);
        // This random enemy is used if every enemy is already at the cap.
        Monster withLowestPriority = enemies[Random.Range(0, enemies.Count)];
        float lowestRandom = -1f;
        foreach (Monster m in enemies)
        {
            var numberOfDebuffs = 0;
            foreach (AbstractUpkeepTrigger trigger in m.UpkeepTriggers)
            {
                var debuffTrigger = trigger as StartDebuffUpkeepTrigger;
                if (debuffTrigger != null && debuffTrigger.Debuff == Debuff)
                {
                    numberOfDebuffs++;
                }
            }
            if (numberOfDebuffs < m.BuffManager.GetDebuffMaxStackCount(Debuff))
            {
                // Among enemies below the cap, the highest random draw wins, giving each an equal
                // chance.
                var rand = Random.Range(0f, 1f);
                if (rand > lowestRandom)
                {
                    withLowestPriority = m;
                    lowestRandom = rand;
                }
            }
        }
        withLowestPriority.AddUpkeepTrigger(new StartDebuffUpkeepTrigger(Debuff, monster), -1);
    }
}
