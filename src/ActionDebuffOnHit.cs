/*
 * Gives each landed hit of a sibling ActionDamage a chance to add one debuff. HitMonster calls
 * ApplyDebuff on real, undodged hits, and GetTooltip describes the effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ActionDebuffOnHit : ActionModifier
{
    protected List<BuffManager.DebuffType> overlayDebuffs = new List<BuffManager.DebuffType>();
    public BuffManager.DebuffType Debuff;
    public float ApplyChance = 0.2f;

    public List<BuffManager.DebuffType> GetOverlayDebuffs()
    {
        // The list is filled on the first call only, so a later change to Debuff is not reflected.
        if (overlayDebuffs.Count == 0)
        {
            overlayDebuffs.Add(Debuff);
        }
        return overlayDebuffs;
    }
    
    public void ApplyDebuff(Monster monster)
    {
        // ApplyChance 0.2 lets about one hit in five through, and the hook fires only when the
        // debuff can apply.
        if (UnityEngine.Random.Range(0f, 1f) > ApplyChance)
        {
            return;
        }

        if (monster.BuffManager.CanApplyDebuff(Debuff))
        {
            Action.Caster.SkillManager.OnApplyDebuffToEnemy(Action.Caster, Action, monster, Debuff);
        }
        monster.BuffManager.AddDebuff(Debuff);
    }

    public string GetTooltip(BaseAction action)
    {
        string plus;
        if (action.TargetType == ETargetType.AllEnemies)
        {
            plus = ", ";
        }
        else
        {
            plus = "\n";
        }
        plus += string.Format(Utils.LOCA("Every hit has a {0} chance to apply {1}", ELoca.UI), GameDefines.FormatTextAsInfo(ApplyChance * 100 + "%"), GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(Debuff)) + " (" + Utils.LOCA("Debuff", ELoca.UI) + ")");
        plus += ".";

        return plus;
    }
}
