/*
 * Supplies a neutral default for every passive-skill hook, so a subclass overrides only the events
 * it reacts to. Void hooks do nothing, getters return null, bonuses return 0 and multipliers
 * return 1. GetTooltip builds the localized description by filling numbered placeholders from the
 * subclass's own public number fields. IsPreview tells preview action objects apart from live ones
 * by their scene name, and subclasses use it to skip side effects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

public class PassiveSkill : BaseSkill
{
    /// <summary>
    /// Passed to Utils.LocalizeString and may contain {n} and {n%} placeholders for GetTooltip to
    /// fill.
    /// </summary>
    [TextArea(2, 5)]
    public string Description;
    /// <summary>
    /// When set, GetTooltip prefixes the text with a colored, localized Aura label.
    /// </summary>
    public bool IsAura;

    private void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Null means the skill shows no overlay buffs; subclasses may return a cached list instead.
    /// </summary>
    public virtual List<BuffManager.BuffType> GetOverlayBuffs()
    {
        return null;
    }

    public virtual List<BuffManager.DebuffType> GetOverlayDebuffs()
    {
        return null;
    }

    public virtual SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return null;
    }

    /// <summary>
    /// Stat hooks get the monster itself; subclasses read CurrentStats, change the copy and assign
    /// it back.
    /// </summary>
    public virtual void OnCalculateStats(Monster monster)
    {
    }

    public virtual void OnCalculateBaseStats(Monster monster)
    {
    }

    public virtual void OnCalculateStatsPostMultiplication(Monster monster)
    {
    }

    public virtual void OnActionFinished(Monster monster, BaseAction action)
    {
    }

    public virtual void OnCalculateEnemyStats(Monster enemy)
    {
    }

    public virtual float GetBuffBonus(BuffManager.BuffType buffType)
    {
        return 0;
    }

    public virtual void OnActionBuffStarted(ActionBuff action)
    {
    }

    public virtual void OnAllyActionBuffStarted(Monster monster, ActionBuff action)
    {
    }

    public virtual void OnActionDamageStarted(ActionDamage action)
    {
    }

    public virtual void PostActionDamageStarted(ActionDamage action)
    {
    }

    public virtual float GetCritChanceBonus(ActionDamage action)
    {
        return 0f;
    }

    public virtual float GetCritChanceBonus(ActionHeal action)
    {
        return 0f;
    }

    public virtual float GetAllyCritChanceBonus(Monster target, ActionDamage action)
    {
        return 0f;
    }

    /// <summary>
    /// damage is passed by ref, so overrides can scale the value the caller goes on to use; the
    /// PostHit hooks only receive a copy.
    /// </summary>
    public virtual void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
    {
    }

    public virtual void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical)
    {
    }

    public virtual void OnAllyActionDamagePostHit(Monster monster, ActionDamage action, Monster target, float damage, bool isCritical)
    {
    }

    public virtual void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
    {
    }

    /// <summary>
    /// damage is by ref here too, and overrides that only read it leave the hit unchanged.
    /// </summary>
    public virtual void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
    {
    }

    public virtual void AfterBeingAttacked(Monster target, Monster attacker)
    {
    }

    /// <summary>
    /// Returns 0, so nothing is redirected unless a subclass returns a chance.
    /// </summary>
    public virtual float GetRedirectAttackChance(Monster monster, Monster redirectTo, Monster target, Monster attacker)
    {
        return 0.0f;
    }

    public virtual void OnActionHealStarted(ActionHeal action)
    {
    }

    public virtual void PostActionHealStarted(ActionHeal action)
    {
    }

    /// <summary>
    /// Returning true tells the caller the death is prevented; the base never prevents it.
    /// </summary>
    public virtual bool PreventDeath(Monster monster)
    {
        return false;
    }

    public virtual void OnHealTarget(Monster caster, Monster target, float healAmount, bool isCritical)
    {
    }

    public virtual void OnHeal(Monster monster)
    {
    }

    public virtual void OnAllyHeal(Monster monster, Monster target, int healValue, bool isHealingLink)
    {
    }

    public virtual void OnManaRegenerated(Monster monster, int manaAmount)
    {
    }

    public virtual void OnAllyManaSpent(Monster monster, int manaAmount)
    {
    }

    public virtual void OnReceiveShield(Monster monster, Monster source, int shieldAmount)
    {
    }

    public virtual void OnActionShieldStarted(ActionShield action)
    {
    }

    public virtual void OnApplyBuff(Monster initiator, Monster target, BuffManager.BuffType buffType)
    {
    }

    public virtual void OnReceiveBuff(Monster target, BuffManager.BuffType buffType)
    {
    }

    public virtual void OnReceiveSpecialBuff(Monster monster, BuffManager.ESpecialBuff specialBuff, int stacks)
    {
    }

    public virtual void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType)
    {
    }

    public virtual void OnAllyApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType)
    {
    }

    public virtual void OnCalculateTeamMonsterStats(Monster monster)
    {
    }

    public virtual void OnCombatStart(Monster monster)
    {
    }

    public virtual void OnMonsterUpkeep(Monster monster)
    {
    }

    public virtual void OnTriggerBurnDamage(Monster monster, Monster enemy, int damage, float intensity)
    {
    }

    public virtual void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity)
    {
    }

    public virtual void OnTriggerShockDamage(Monster attacker, Monster target)
    {
    }

    public virtual void OnEnemyDeath(Monster monster, Monster enemy)
    {
    }

    /// <summary>
    /// The stack-count hooks add 0 extra stacks by default.
    /// </summary>
    public virtual int GetAdditionalDebuffStackCountIncrease(Monster monster, BuffManager.DebuffType type)
    {
        return 0;
    }

    public virtual int GetAdditionalBuffStackCountIncrease(Monster monster, BuffManager.BuffType type)
    {
        return 0;
    }

    public virtual float GetManaModifier(BaseAction action)
    {
        return 0f;
    }

    /// <summary>
    /// Returns 1, a neutral equipment stat multiplier.
    /// </summary>
    public virtual float GetEquipmentStatMultiplier(EStat stat)
    {
        return 1f;
    }

    public virtual float GetEnemyBleedMultiplier()
    {
        return 1f;
    }

    public virtual void OnEnemyBleed(Monster monster, Monster enemy, int damage)
    {
    }

    public virtual float GetElementalModifier(Monster monster, EElement element, EElement type)
    {
        return 0f;
    }

    public virtual float GetGoldIncrease()
    {
        return 0f;
    }

    /// <summary>
    /// Returns 1, a neutral potion multiplier.
    /// </summary>
    public virtual float GetPotionMultiplier()
    {
        return 1f;
    }

    public virtual GameObject GetDefaultAttackReplacement()
    {
        return null;
    }

    public override string GetTooltip(Monster monster)
    {
        // DeclaredOnly reads only fields declared on the concrete subclass, so inherited fields
        // such as IsAura never take a placeholder index.
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
        // Placeholder numbers follow the order GetFields returns, and the runtime does not promise
        // that this is declaration order.
        FieldInfo[] fieldInfos = this.GetType().GetFields(flags);
        int index = 0;
        string desc = Utils.LocalizeString(Description);
        foreach (FieldInfo field in fieldInfos)
        {
            // Only float and int fields get an index; enum and bool fields use none. In
            // PassiveStartCombatShield that makes Percent {0}.
            if (field.FieldType == typeof(float) || field.FieldType == typeof(int))
            {
                string placeholder = "{" + index + "}";
                if (desc.Contains(placeholder))
                {
                    // The number keeps its braces, so {0} for a ManaAmount of 7 becomes {7}.
                    desc = desc.Replace(placeholder, "{" + field.GetValue(this) + "}");
                }
                string percentPlaceholder = "{" + index + "%}";
                if (desc.Contains(percentPlaceholder))
                {
                    // The percent form multiplies by 100, so 0.25 turns {0%} into {25%};
                    // Convert.ToSingle lets int fields use it too.
                    desc = desc.Replace(percentPlaceholder, "{" + Convert.ToSingle(field.GetValue(this)) * 100f + "%}");
                }
                // The index advances for every number field, whether or not the text uses its
                // placeholder.
                index++;
            }
        }
        desc = GameDefines.ReplaceTextHighlights(desc);
        // The Aura prefix is added after highlight replacement, so it does not go through
        // ReplaceTextHighlights.
        if (IsAura) desc = GameDefines.ColorCodeAura + Utils.LOCA("Aura", ELoca.UI) + ": " + GameDefines.ColorCodeNormal + desc;
        return desc;
    }

    /// <summary>
    /// Treats an action as a preview when its GameObject's scene name is null. This method
    /// dereferences the action, so callers that may hold a null action check that first.
    /// </summary>
    public bool IsPreview(BaseAction action)
    {
        return null == action.gameObject.scene.name;
    }
}
