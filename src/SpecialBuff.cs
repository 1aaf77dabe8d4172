/*
 * Defines the status effects a monster can carry: a base class with empty text and no-op hooks,
 * and subclasses that override the icon key, localized name, description and hooks. Buffs that
 * change stats read the monster's CurrentStats, multiply fields by a factor built from Stacks, and
 * assign the result back to CurrentStats. BleedBuff keeps a list of damage amounts. It registers
 * an upkeep trigger, and after a half-second timer it deals the summed damage, notifies opposing
 * monsters' skill managers and removes half its stacks unless one of them has PassiveBleedOut. The
 * element, champion and blind buffs supply only text.
 */
using Random = UnityEngine.Random;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialBuff
{
    /// <summary>
    /// Every stat formula below scales with this count, so zero stacks leaves the stats unchanged:
    /// linear factors become 1 and powers become 1.
    /// </summary>
    public int Stacks { get; set; }
    public BuffManager.ESpecialBuff BuffType { get; set; }

    /// <summary>
    /// The base display properties return empty strings, and each subclass overrides the ones it
    /// shows.
    /// </summary>
    public virtual string Name
    {
        get { return string.Empty; }
    }
    public virtual string Description
    {
        get { return string.Empty; }
    }
    public virtual string Icon
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// By default a buff outlives the turn end; WoundBuff overrides this with a value that changes
    /// at runtime.
    /// </summary>
    public virtual bool EndsOnTurnEnd
    {
        get { return false; }
    }

    /// <summary>
    /// Event hooks are no-ops here, so a subclass overrides only the ones it reacts to.
    /// </summary>
    public virtual void OnActionFinished(BaseAction action) { }
    public virtual void OnActionDamageStarted(ActionDamage action, bool isPreview) { }
    public virtual void OnHeal() { }

    public virtual void CalculateCurrentStats(Monster monster) { }
    public virtual void TriggerUpkeepEffects(Monster monster) { }
}

public class ChargeBuff : SpecialBuff
{
    public override string Icon
    {
        get { return "charge"; }
    }

    public override string Name
    {
        get { return Utils.LOCA("Charge", ELoca.Buffs); }
    }

    public override string Description
    {
        get { return Utils.Format(Utils.LOCA("Increases Damage of the next attack by {0%}", ELoca.BuffDescription), 0.03f); }
    }

    /// <summary>
    /// Charge is spent by the first real damaging action; previews skip this so showing a damage
    /// estimate does not consume the stacks.
    /// </summary>
    public override void OnActionDamageStarted(ActionDamage action, bool isPreview)
    {
        if (isPreview == false)
        {
            // The stack count is saved on the caster before the buff is removed, because removal
            // would lose the count.
            action.Action.Caster.BuffManager.ChargeStackAtStartOfAttack = Stacks;

            action.Action.Caster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Charge);
        }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        // The bonus is 3% per stack scaled by ChargeMultiplicator: 5 stacks with multiplicator 1
        // give ×1.15, and with multiplicator 2 give ×1.3.
        stats.damageMultiplicator *= 1f + (0.03f * Stacks * stats.ChargeMultiplicator); 
        monster.CurrentStats = stats;
    }
}

public class WoundBuff : SpecialBuff
{
    /// <summary>
    /// Set by OnHeal and never cleared in this class, so once healing arrives this instance reports
    /// EndsOnTurnEnd as true from then on.
    /// </summary>
    private bool receivedHealing;

    public override string Icon
    {
        get { return "wound"; }
    }

    public override string Name
    {
        get { return Utils.LOCA("Wound", ELoca.Buffs); }
    }

    public override string Description
    {
        get { return Utils.Format(Utils.LOCA("Reduces all healing this Monster receives by {0%}. Removed at the end of the turn after healing was received.", ELoca.BuffDescription), 0.5f); }
    }

    public override bool EndsOnTurnEnd
    {
        get { return receivedHealing; }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        // Each stack halves healing again: 1 stack gives ×0.5, 2 stacks ×0.25, 3 stacks ×0.125.
        stats.receiveHealMultiplicator *= Mathf.Pow(0.5f, Stacks);
        monster.CurrentStats = stats;
    }

    public override void OnHeal()
    {
        receivedHealing = true;
    }
}

public class ResistanceBuff : SpecialBuff
{
    /// <summary>
    /// Selects the icon, name and description; an element outside Earth, Fire, Water and Wind
    /// yields empty strings for all three.
    /// </summary>
    public EElement Resistance;

    public override string Icon
    {
        get
        {
            switch (Resistance)
            {
                case EElement.Earth: return "buff_earthResistance";
                case EElement.Fire: return "buff_fireResistance";
                case EElement.Water: return "buff_waterResistance";
                case EElement.Wind: return "buff_windResistance";
                default: return string.Empty;
            }
        }
    }

    public override string Name
    {
        get
        {
            switch (Resistance)
            {
                case EElement.Earth: return Utils.LOCA("Earth Resistance", ELoca.UI);
                case EElement.Fire: return Utils.LOCA("Fire Resistance", ELoca.UI);
                case EElement.Water: return Utils.LOCA("Water Resistance", ELoca.UI);
                case EElement.Wind: return Utils.LOCA("Wind Resistance", ELoca.UI);
                default: return string.Empty;
            }
        }
    }

    public override string Description
    {
        get
        {
            switch (Resistance)
            {
                case EElement.Earth: return Utils.LOCA("Earth damage reduced by {50%}", ELoca.UI);
                case EElement.Fire: return Utils.LOCA("Fire damage reduced by {50%}", ELoca.UI);
                case EElement.Water: return Utils.LOCA("Water damage reduced by {50%}", ELoca.UI);
                case EElement.Wind: return Utils.LOCA("Wind damage reduced by {50%}", ELoca.UI);
                default: return string.Empty;
            }
        }
    }
}

public class WeaknessBuff : SpecialBuff
{
    /// <summary>
    /// Works like ResistanceBuff's element field, choosing the matching weakness texts and giving
    /// empty strings for other elements.
    /// </summary>
    public EElement Weakness;

    public override string Icon
    {
        get
        {
            switch (Weakness)
            {
                case EElement.Earth: return "buff_earthWeakness";
                case EElement.Fire: return "buff_fireWeakness";
                case EElement.Water: return "buff_waterWeakness";
                case EElement.Wind: return "buff_windWeakness";
                default: return string.Empty;
            }
        }
    }

    public override string Name
    {
        get
        {
            switch (Weakness)
            {
                case EElement.Earth: return Utils.LOCA("Earth Weakness", ELoca.UI);
                case EElement.Fire: return Utils.LOCA("Fire Weakness", ELoca.UI);
                case EElement.Water: return Utils.LOCA("Water Weakness", ELoca.UI);
                case EElement.Wind: return Utils.LOCA("Wind Weakness", ELoca.UI);
                default: return string.Empty;
            }
        }
    }

    public override string Description
    {
        get
        {
            switch(Weakness)
            {
                case EElement.Earth: return Utils.LOCA("Earth damage increased by {50%}", ELoca.UI);
                case EElement.Fire: return Utils.LOCA("Fire damage increased by {50%}", ELoca.UI);
                case EElement.Water: return Utils.LOCA("Water damage increased by {50%}", ELoca.UI);
                case EElement.Wind: return Utils.LOCA("Wind damage increased by {50%}", ELoca.UI);
                default: return string.Empty;
            }
        }
    }
}

/// <summary>
/// Supplies only display text and overrides no hook or stat method.
/// </summary>
public class ChampionBuff : SpecialBuff
{
    public override string Icon
    {
        get { return "champion"; }
    }

    public override string Name
    {
        get { return Utils.LOCA("Champion", ELoca.Buffs); }
    }

    public override string Description
    {
        get { return Utils.LOCA("Increased Health, Attack & Mana Regeneration.\nCan act multiple times per turn.", ELoca.BuffDescription); }
    }
}

public class AgeBuff : SpecialBuff
{
    public override string Icon
    {
        get { return "age"; }
    }

    public override string Name
    {
        get { return Utils.LOCA("Age", ELoca.Buffs); }
    }

    public override string Description
    {
        get { return Utils.Format(Utils.LOCA("+{0%} Damage, +{1%} Damage Reduction, +{2%} Mana Regeneration", ELoca.BuffDescription), 0.03f, 0.03f, 0.05f); }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        // Damage grows linearly while damageReduction shrinks geometrically: 10 stacks give damage
        // ×1.3, damageReduction ×0.97^10 ≈ 0.737 and mana regeneration ×1.5.
        stats.damageMultiplicator *= 1f + (Stacks * 0.03f);
        stats.damageReduction *= Mathf.Pow(0.97f, Stacks);
        stats.manaRegenerationMulti *= 1f + (Stacks * 0.05f);
        monster.CurrentStats = stats;
    }
}

public class InfinityBuff : SpecialBuff
{
    public override string Icon
    {
        get { return "infinity"; }
    }

    public override string Name
    {
        get { return Utils.LOCA("Infinity", ELoca.Buffs); }
    }

    public override string Description
    {
        get { return Utils.Format(Utils.LOCA("Increases Damage dealt by {0%}\nReduces poison damage taken by {1%}", ELoca.BuffDescription), 0.3f, 0.05f); }
    }

    public override void CalculateCurrentStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        stats.damageMultiplicator *= 1f + (0.3f * Stacks);
        // The poison factor drops 5% per stack but is clamped at 0.1: 3 stacks give 0.85, and 18
        // or more stacks give 0.1. Damage with 3 stacks is ×1.9.
        stats.poisonMultiplicator *= Mathf.Max(0.1f, 1f - (0.05f * Stacks));

        if (monster.BelongsToPlayer == false)
        {
            // Monsters not owned by the player also get regeneration quartered, however many
            // stacks there are.
            stats.regenMultiplicator *= 0.25f;
        }
        monster.CurrentStats = stats;
    }
}

public class BleedBuff : SpecialBuff
{
    /// <summary>
    /// Cached by TriggerBleed because the timer callback TriggerBleedDamage takes no parameters and
    /// needs to know which monster to hit.
    /// </summary>
    private Monster monster;
    /// <summary>
    /// Each AddDamage call appends one amount; all amounts are summed on each tick and the oldest
    /// are dropped first when stacks decay.
    /// </summary>
    private List<float> damageList = new List<float>();

    public override string Icon
    {
        get { return "bleed"; }
    }

    public override string Name
    {
        get { return Utils.LOCA("Bleed", ELoca.Buffs); }
    }

    public override string Description
    {
        get { return Utils.Format(Utils.LOCA("Deals {0%} of the applying attack's damage at the start of the turn, then half of the bleeding stacks are removed (rounded up)", ELoca.BuffDescription), 0.15f); }
    }

    public override bool EndsOnTurnEnd
    {
        get { return false; }
    }

    public List<float> DamageList
    { get { return damageList; } }


    public override void TriggerUpkeepEffects(Monster monster)
    {
        // Bleed does not deal damage here; it queues TriggerBleed to run with the monster's other
        // upkeep triggers.
        monster.AddUpkeepTrigger(TriggerBleed);
    }

    public void TriggerBleed(Monster monster)
    {
        this.monster = monster;
        AnimElement proc = AnimElement.PlayAnimElement(Prefabs.Instance.BleedProcEffect, monster.transform.position);

        // The trigger holds the upkeep sequence for one second while the damage itself lands after
        // the 0.5 second timer.
        monster.UpkeepTriggerDelay = 1f;
        Timer.StartTimer(monster.gameObject, 0.5f, TriggerBleedDamage);
    }

    public void TriggerBleedDamage()
    {
        float totalDamage = 0f;
        foreach (float damage in damageList)
        {
            totalDamage += damage;
        }

        // Reduces Bleed damage if an opposing Monster has the Bleed Out Skill (can stack)
        float bleedMultiplier = 1f;
        // Multipliers from all living opponents multiply together: two opponents returning 0.8
        // each give 0.64.
        foreach (Monster opposingMonster in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (opposingMonster.IsDead() == false)
            {
                bleedMultiplier *= opposingMonster.SkillManager.GetEnemyBleedMultiplier();
            }
        }

        bool hasPassiveBleedOut = false;

        // Example: damage amounts 10 and 6 with multiplier 0.5 give RoundToInt(8) = 8 damage.
        int roundedDamage = Mathf.RoundToInt(totalDamage * bleedMultiplier);

        monster.Hit(roundedDamage, false, EElement.Neutral, EElement.Neutral, 0.4f, true, true, false);

        foreach (Monster opposingMonster in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (opposingMonster.IsDead() == false)
            {
                opposingMonster.SkillManager.OnEnemyBleed(monster, roundedDamage);
                // A single living opponent with PassiveBleedOut is enough to skip stack removal
                // for this tick.
                hasPassiveBleedOut |= opposingMonster.SkillManager.HasPassiveSkill(typeof(PassiveBleedOut));
            }
        }

        if(hasPassiveBleedOut == false)
        {
            // Remove half of the stacks (rounded up)
            int toRemove = Mathf.CeilToInt(Stacks / 2f);
            // Half the stacks rounded up are removed: 5 stacks lose 3 and keep 2, and 1 stack
            // loses 1 and reaches 0. The matching number of oldest amounts is removed, so
            // damageList must hold at least that many entries or RemoveAt throws.
            Stacks -= toRemove;
            for (int amountToRemove = 0; amountToRemove < toRemove; amountToRemove++)
            {
                damageList.RemoveAt(0);
            }

            if (Stacks == 0)
            {
                // At zero stacks the whole buff is removed from the monster's BuffManager.
                monster.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Bleed);
            }
            else
            {
                // When stacks remain, listeners are told so displays pick up the new stack count.
                monster.BuffManager.OnSpecialBuffsChanged.Invoke();
            }
        }

        // Death is checked only after the stack bookkeeping, so the buff state is settled before
        // the monster can die.
        monster.CheckDeath();

        // If the monster is dead it has to be kept alive because of abilities (if not there won't be any animation) because the triggers are naturally killed
        if (monster.IsDead() == true)
        {
            monster.UpkeepTriggerDelay = 1.5f;
        }
    }

    public void AddDamage(float damage)
    {
        damageList.Add(damage);
    }
}

public class BlindBuff : SpecialBuff
{
    public override string Icon
    {
        get { return "blind"; }
    }

    public override string Name
    {
        get { return Utils.LOCA("Blind", ELoca.Buffs); }
    }

    /// <summary>
    /// The buff has no hooks or stat changes; its description only states the miss chance and stack
    /// loss.
    /// </summary>
    public override string Description
    {
        get { return Utils.Format(Utils.LOCA("Attack hits have a {0%} chance to miss. Every missed hit removes a stack of Blind.", ELoca.BuffDescription), 0.25f); }
    }
}
