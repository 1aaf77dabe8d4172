using UnityEngine;

public class PassiveSubZero : PassiveSkill
{
    public float DamageBonus = 0.1f;

    public override void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
    {
        // Bonus grows with Chill strength: strength 3 gives 30% more damage.
        damage *= (1f + (DamageBonus * target.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Chill)));
    }
}
