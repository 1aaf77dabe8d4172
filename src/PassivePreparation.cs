/*
 * At combat start, queues an upkeep trigger on each monster that GetAlliedMonsters returns for the
 * owner. When each trigger later runs, it adds a random buff to its monster.
 */
using System.Collections.Generic;

public class PreparationUpkeepTrigger : AbstractUpkeepTrigger
{
    private Monster initiator;

    public PreparationUpkeepTrigger(Monster initiator)
    {
        this.initiator = initiator;
    }

    public override void Execute(Monster monster)
    {
        BuffManager.BuffType buff = monster.BuffManager.AddRandomBuff();
        // The buff is reported through the owner's skill manager, not the buffed monster's, so the
        // owner's skills see it as a buff the owner applied.
        this.initiator.SkillManager.OnApplyBuff(monster, buff);
    }
}

public class PassivePreparation : PassiveSkill
{
    public PassivePreparation()
    {
    }

    public override void OnCombatStart(Monster monster)
    {
        List<Monster> alliedMonsters = GameController.Instance.Combat.GetAlliedMonsters(monster);
        foreach (Monster monsterRandom in alliedMonsters)
        {
            monsterRandom.AddUpkeepTrigger(new PreparationUpkeepTrigger(monster), -1);
        }
    }
}
