using UnityEngine;

/// <summary>
/// Lets the owner's heals crit with its crit chance and crit damage; ActionHeal rolls it.
/// CritChanceBonus adds to the roll for heals only.
/// </summary>
public class PassiveCriticalHeal : PassiveSkill
{
    public float CritChanceBonus = 0f;

    public override float GetCritChanceBonus(ActionHeal action)
    {
        return CritChanceBonus;
    }
}
