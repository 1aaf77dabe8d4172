/*
 * Gives a monster one extra skill point and sets a flag that stops any later potion on that
 * monster.
 */
using UnityEngine;

public class SkillPotion : Consumable
{
    public override bool CanBeUsedOnMonster(Monster monster)
    {
        return !monster.SkillManager.UsedSkillPotion;
    }

    public override void Use(Monster monster)
    {
        monster.SkillManager.SkillPoints++;
        monster.SkillManager.UsedSkillPotion = true;
    }
}
