using UnityEngine;

#if STRIP
#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0414
#endif

public class PassiveDiseaseControl : PassiveSkill
{
	public float DamageReduction = 0.05f;

	public override void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
	{
		damage = damage * (1 - DamageReduction * attacker.BuffManager.GetTotalDebuffCount());
	}
}
