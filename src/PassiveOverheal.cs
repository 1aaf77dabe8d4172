using UnityEngine;

public class PassiveOverheal : PassiveSkill
{
    public float ConversionAmount = 0.3f;

    public override void OnAllyHeal(Monster monster, Monster target, int healValue, bool isHealingLink)
    {
        // Only healing beyond missing health converts: heal 100 on a target missing 40 gives 60 *
        // 0.3 = 18 before the shield multiplier.
        int shieldAmount = Mathf.RoundToInt((healValue - (target.MaxHealth - target.CurrentHealth)) * ConversionAmount * monster.CurrentStats.GetShieldMultiplicator(monster));
        if (CombatController.Instance.CurrentEncounter.IsKeeperBattle) shieldAmount *= 2;
        // A full-or-under heal makes shieldAmount zero or negative, so no shield is added.
        if (shieldAmount > 0) target.AddShield(monster, shieldAmount);
    }
}
