/*
 * Adds extra hits to a sibling ActionDamage when its single target already carries requiredDebuff.
 * ActionDamage calls OnActionDamageStarted on its modifiers both for real casts and for damage
 * previews. The extra hits go into its time-sorted queue, and only real casts lengthen the action
 * and schedule the optional animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionConditionalDamage : ActionModifier
{
    public BuffManager.DebuffType requiredDebuff;
    public List<float> HitTimings;
    public float DamageMultiplicator = 0.2f;
    public float DurationIncrease;
    public GameObject AnimElement;
    public GameObject FlippedAnimElement;
    public float AnimElementDelay;

    public override void OnActionDamageStarted(ActionDamage actionDamage)
    {
        // Action.Target is cast to Monster, so this modifier only fits single-target actions.
        Monster target = (Monster)Action.Target;
        if (target.BuffManager.HasDebuff(requiredDebuff))
        {
            for (int i = 0; i < HitTimings.Count; i++)
            {
                if (requiredDebuff == BuffManager.DebuffType.Chill)
                {
                    // Chill hits scale with the target's missing mana rather than the attack stat.
                    // MaxMana 100, CurrentMana 40 and multiplier 0.2 give a base of 12 per timing,
                    // which HitMonster then scales further.
                    actionDamage.AddDamageToQueue(target, DamageMultiplicator * (((Monster)Action.Target).MaxMana - ((Monster)Action.Target).CurrentMana), HitTimings[i], null, false);
                }
                else
                {
                    actionDamage.AddDamageToQueue(target, DamageMultiplicator * actionDamage.GetAttackStatValue(), HitTimings[i], null, false);
                }
            }

            if (!IsPreview())
            {
                Action.Duration += DurationIncrease;
                if (AnimElement != null || FlippedAnimElement != null)
                {
                    // StartAnimElement runs after AnimElementDelay and plays one or both versions,
                    // the flipped one mirrored.
                    Timer.StartTimer(gameObject, AnimElementDelay, StartAnimElement);
                }
            }
        }
    }

    protected void StartAnimElement()
    {
        Monster target = (Monster)Action.Target;
        if (AnimElement != null)
        {
            global::AnimElement.PlayAnimElement(AnimElement, target.transform.position, false);
        }
        if (FlippedAnimElement != null)
        {
            global::AnimElement.PlayAnimElement(FlippedAnimElement, target.transform.position, true);
        }
    }

    public string GetTooltip()
    {
        if (requiredDebuff == BuffManager.DebuffType.Chill)
        {
            return "\n" + string.Format(Utils.LOCA("Deals an additional hit equal to enemy's missing mana if enemy has {0} (Debuff)", ELoca.UI), GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(requiredDebuff)));
        }
        // The summed percentage is shown only for several hits, so three timings at 0.2 read 3 x
        // 20% (60%).
        string plus = HitTimings.Count > 1 ? "(" + (HitTimings.Count * DamageMultiplicator * 100) + "%) " : string.Empty;
        string hitCount = GameDefines.FormatTextAsInfo(HitTimings.Count.ToString()) + " x " + GameDefines.FormatTextAsInfo((DamageMultiplicator * 100) + "% ") + plus;
        string tooltip = "\n" + string.Format(Utils.LOCA("Deals additional {0} damage if the target has {1} (Debuff)", ELoca.UI), hitCount, GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(requiredDebuff)));
        return tooltip;
    }
}
