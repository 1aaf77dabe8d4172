/*
 * Equipment that gives a random buff at the start of each combat and adds that effect to the
 * tooltip.
 */
using UnityEngine;

public class EquipmentAddBuff : Equipment
{
    public override void OnCombatStart(Monster monster)
    {
        BuffManager.BuffType buff = monster.BuffManager.AddRandomBuff();
        // Passes the chosen buff to the skill manager so the monster's skills can react to it.
        monster.SkillManager.OnApplyBuff(monster, buff);
    }

    public override string GetTooltip(int variation)
    {
        string result = base.GetTooltip(variation);

        // The line break is added only when the base tooltip has text.
        if (result != string.Empty)
        {
            result += "\n";
        }

        result += Utils.LOCA("Receive a random buff at the start of the combat", ELoca.UI);
        return result;
    }
}
