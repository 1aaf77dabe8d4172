/*
 * When the owner is hit, deals ReflectAmount of the incoming damage back to the attacker. The
 * damage is halved first in keeper battles, so 200 damage reflects 50, or 25 there.
 */
using UnityEngine;

public class PassiveReflect : PassiveSkill
{
    public float ReflectAmount = 0.25f;

    public override void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
    {
        var baseDamage = damage;
        if (CombatController.Instance.CurrentEncounter.IsKeeperBattle) baseDamage *= 0.5f;
        attacker.Hit(Mathf.RoundToInt(baseDamage * ReflectAmount), false, action.Element, action.TypeElement, 0.2f, true, true, false);
    }
}
