/*
 * Raises a damage hit by DamageIncrease when the action is in a different action line from every
 * action the caster has used before. If any used action shares the line, the damage stays
 * unchanged.
 */
using UnityEngine;

public class PassiveVariety : PassiveSkill {

    public float DamageIncrease = 0.15f;

    public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
    {
        // check if different action than previous
        Monster caster = action.Action.Caster;

        foreach(BaseAction previousAction in caster.UsedActions)
        {
            // A preview compares the previewed action itself, while a real hit compares the
            // caster's CurrentActionClass.
            if(IsPreview(action.Action))
            {
                if(action.Action.IsSameActionLine(previousAction))
                {
                    return;
                }
            }
            else
            {
                if(caster.CurrentActionClass.IsSameActionLine(previousAction))
                {
                    return;
                }
            }
        }

        // Rounds to a whole number: for example, 40 damage with 0.15 becomes 46.
        damage = Mathf.Round(damage * (1f + DamageIncrease));
    }
}
