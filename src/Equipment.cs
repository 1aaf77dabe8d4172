/*
 * An equipment item with flat and percentage stat bonuses that can form an upgrade chain.
 * Initialize links each item to the one it upgrades into, giving a back link that GetName,
 * GetOriginalName and GetUpgradeLevel walk to build names like base name plus "+2".
 * CalculateMonsterStats adds the item's bonuses, scaled by a multiplier and by the monster's skill
 * multipliers, to the monster's current stats. GetTooltip builds the stat line that subclasses
 * extend.
 */
using System.Collections.Generic;
using UnityEngine;

public class Equipment : BaseItem
{
    public enum EquipmentType : int
    {
        Weapon = 0,
        Armor,
        Headgear,
        Necklace,
        Ring,
        Misc
    }

    /// <summary>
    /// Back link set only by the previous item's Initialize; null for the first item of a chain.
    /// </summary>
    protected Equipment upgradesFrom;

    #region Public
    public Equipment.EquipmentType Type;
    public string Icon;
    public int Attack;
    public int Magic;
    public int Defense;
    public float CritChance;
    public float CritDamage;
    public int Health;
    public int Mana;
    public int ManaRegeneration;
    public float DamageBonus;
    public float HealBonus;
    public GameObject UpgradesTo;
    public List<ItemQuantity> UpgradeMaterials;
    #endregion

    public Equipment UpgradesFrom
    {
        get { return upgradesFrom; }
        set { upgradesFrom = value; }
    }

    public override void Initialize()
    {
        // Writes this item into the next item's Equipment, so every item of a chain must run
        // Initialize for the back links to exist.
        if (UpgradesTo != null)
        {
            UpgradesTo.GetComponent<Equipment>().UpgradesFrom = this;
        }
    }

    public override string GetName()
    {
        if (UpgradesFrom != null)
        {
            // Example: for a chain A to B to C, C has two links back to A and is named A's
            // localized name plus "+2".
            return GetOriginalName() + "+" + GetUpgradeLevel();
        }
        return Utils.LocalizeString(Name);
    }

    public string GetOriginalName()
    {
        if (UpgradesFrom != null)
        {
            return UpgradesFrom.GetOriginalName();
        }
        return Utils.LocalizeString(Name);
    }

    public override string GetIcon()
    {
        return this.Icon;
    }

    public override string GetItemType()
    {
        return Type == EquipmentType.Weapon ? Utils.LOCA("Weapon", ELoca.UI) : Utils.LOCA("Accessory", ELoca.UI);
    }

    /// <summary>
    /// Reads CurrentStats, adds the bonuses and writes the result back in one assignment. Attack
    /// and Magic use only the multiplier, while the other stats also use the skill manager's
    /// equipment multiplier for that stat.
    /// </summary>
    public void CalculateMonsterStats(Monster monster, float multiplier)
    {
        MonsterStats stats = monster.CurrentStats;
        stats.attack += Mathf.RoundToInt(Attack * multiplier);
        stats.magic += Mathf.RoundToInt(Magic * multiplier);
        stats.health += Mathf.RoundToInt(Health * monster.SkillManager.GetEquipmentStatMultiplier(EStat.Health) * multiplier);
        stats.mana += Mathf.RoundToInt(Mana * monster.SkillManager.GetEquipmentStatMultiplier(EStat.Mana) * multiplier);
        stats.defense += Mathf.RoundToInt(Defense * monster.SkillManager.GetEquipmentStatMultiplier(EStat.Defense) * multiplier);
        // Rounds the added crit value to two decimals. Example: CritChance 0.04 with multiplier
        // 1.3 and skill multiplier 1 gives 5.2, which rounds to 5, so 0.05 is added.
        stats.critChance += Mathf.RoundToInt(CritChance * monster.SkillManager.GetEquipmentStatMultiplier(EStat.CritChance) * multiplier * 100) / 100f;
        stats.critDamage += Mathf.RoundToInt(CritDamage * monster.SkillManager.GetEquipmentStatMultiplier(EStat.CritDamage) * multiplier * 100) / 100f;
        stats.manaRegeneration += Mathf.RoundToInt(ManaRegeneration * monster.SkillManager.GetEquipmentStatMultiplier(EStat.Mana) * multiplier);

        // These bonuses multiply rather than add. DamageBonus 0.1 with multiplier 2 scales damage
        // by 1.2.
        stats.damageMultiplicator *= 1f + DamageBonus * multiplier;        
        stats.healMultiplicator *= 1f + HealBonus * multiplier;
        monster.CurrentStats = stats;
    }

    public virtual void OnCombatStart(Monster monster)
    {
    }

    public virtual void OnReceiveBuff(Monster monster)
    {
    }

    /// <summary>
    /// True when the IDs match or when one item lies further along the other's UpgradesTo chain,
    /// checked in both directions. The walks end only when a chain reaches null, so the chain must
    /// not loop.
    /// </summary>
    public bool IsSameEquipmentType(Equipment other)
    {
        if (other.ID == this.ID)
        {
            return true;
        }
        GameObject go = UpgradesTo;
        while (go != null)
        {
            if (go.GetComponent<Equipment>().ID == other.ID)
            {
                return true;
            }
            go = go.GetComponent<Equipment>().UpgradesTo;
        }
        go = other.UpgradesTo;
        while (go != null)
        {
            if (go.GetComponent<Equipment>().ID == this.ID)
            {
                return true;
            }
            go = go.GetComponent<Equipment>().UpgradesTo;
        }
        return false;
    }

    /// <summary>
    /// Counts the back links recursively: 0 for the first item of a chain, plus 1 for each step
    /// after it.
    /// </summary>
    public int GetUpgradeLevel()
    {
        if(upgradesFrom == null)
        {            
            return 0;
        }
        return upgradesFrom.GetUpgradeLevel() + 1;
    }

    #region Tooltip
    public override string GetTooltip(int variation)
    {
        // All stats at zero return an empty string, which subclasses test before adding their own
        // line.
        string result = string.Empty;

        if (Defense != 0)
        {
            result += Utils.LOCA("Defense", ELoca.UI) + " +" + GameDefines.FormatTextAsInfo(Defense.ToString()) + " ";
        }
        // Weapons leave Attack and Magic out of the tooltip.
        if (Attack != 0 && Type != EquipmentType.Weapon)
        {
            result += Utils.LOCA("Attack", ELoca.UI) + " +" + GameDefines.FormatTextAsInfo(Attack.ToString()) + " ";
        }
        if (Magic != 0 && Type != EquipmentType.Weapon)
        {
            result += Utils.LOCA("Magic", ELoca.UI) + " +" + GameDefines.FormatTextAsInfo(Magic.ToString()) + " ";
        }
        if (Health != 0)
        {
            result += Utils.LOCA("Health", ELoca.UI) + " +" + GameDefines.FormatTextAsInfo(Health.ToString()) + " ";
        }
        if (Mana != 0)
        {
            result += Utils.LOCA("Mana", ELoca.UI) + " +" + GameDefines.FormatTextAsInfo(Mana.ToString()) + " ";
        }
        if (CritChance != 0)
        {
            // Fractions are shown as percentages, so 0.05 reads "5%".
            result += Utils.LOCA("Crit Chance", ELoca.UI) + " +" + GameDefines.FormatTextAsInfo((CritChance * 100f).ToString() + "% ");
        }
        if (CritDamage != 0)
        {
            result += Utils.LOCA("Crit Damage", ELoca.UI) + " +" + GameDefines.FormatTextAsInfo((CritDamage * 100f).ToString() + "% ");
        }
        if (ManaRegeneration != 0)
        {
            result += Utils.LOCA("Mana Regeneration", ELoca.UI) + " +" + GameDefines.FormatTextAsInfo(ManaRegeneration.ToString()) + " ";
        }
        if (DamageBonus != 0)
        {
            result += string.Format(Utils.LOCA("Increases Damage by {0}", ELoca.UI), GameDefines.FormatTextAsInfo((DamageBonus * 100f).ToString() + "% "));
        }
        if(HealBonus != 0)
        {
            // The heal line goes on its own line for non-weapons and follows ". " for weapons.
            if (Type != EquipmentType.Weapon)
            {
                result += "\n";
            }
            else
            {
                result += ". ";
            }
            result += string.Format(Utils.LOCA("Healing skills (active and passive) increased by {0}", ELoca.UI), GameDefines.FormatTextAsInfo((HealBonus * 100f).ToString() + "% "));
        }
        return result;
    }
    #endregion


}
