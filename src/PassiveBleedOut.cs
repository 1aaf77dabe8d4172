using UnityEngine;

/// <summary>
/// Enemy Bleed stacks are no longer halved each upkeep while the owner lives (SpecialBuff), but
/// each Bleed tick on an enemy deals less damage.
/// </summary>
public class PassiveBleedOut : PassiveSkill
{
    public float DamageReduction = 0.5f;

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Bleed);
    }

    public override float GetEnemyBleedMultiplier()
    {
        return 1f - DamageReduction;
    }
}
