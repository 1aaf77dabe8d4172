/*
 * After a damage hit, checks whether the hit took more than DamageTreshold of the target's max
 * health, or more than ChampionTreshold in champion encounters. If so, the target gets ArmorBreak
 * and one Wound stack, and both are also returned for overlay display.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassiveSevereHit : PassiveSkill
{
    public float DamageTreshold = 0.33f;
    public float ChampionTreshold = 0.1f;
    protected List<BuffManager.DebuffType> overlayDebuffs = new List<BuffManager.DebuffType>();

    public override List<BuffManager.DebuffType> GetOverlayDebuffs()
    {
        // The list is filled on the first call and then reused, so every call returns the same
        // instance.
        if (overlayDebuffs.Count == 0) overlayDebuffs.Add(BuffManager.DebuffType.ArmorBreak);
        return overlayDebuffs;
    }

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Wound);
    }

    public override void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical)
    {
        // For example, 40 damage on 100 max health gives 0.4, which passes 0.33. A 15-damage hit
        // passes only in champion encounters.
        var percent = damage / target.MaxHealth;
        if (percent > DamageTreshold || (CombatController.Instance.CurrentEncounter.IsChampion && percent > ChampionTreshold))
        {
            target.BuffManager.AddDebuff(BuffManager.DebuffType.ArmorBreak);
            target.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Wound, 1, true);
        }
    }
}
