/*
 * Food that the monster eats to permanently add Amount to one stat, with a tooltip that shows crit
 * stats as percentages.
 */
using UnityEngine;

public class Food : Consumable
{
    public EStat Stat;
    public float Amount;
    public int Level = 1;

    #region Tooltip
    public override string GetTooltip(int variation)
    {
        string amountText = Amount.ToString();
        if(Stat == EStat.CritChance || Stat == EStat.CritDamage)
        {
            // Crit values are fractions, so an Amount of 0.05 reads "5%".
            amountText = (Amount * 100f) + "%";
        }
        
        return Utils.GetStatName(Stat) + " +" + GameDefines.FormatTextAsInfo(amountText);
    }
    #endregion

    public override void Use(Monster monster)
    {
        // Goes through the monster's Feed, which receives this Food.
        monster.Feed(this);
    }

    public void CalculateMonsterStats(Monster monster)
    {
        MonsterStats stats = monster.CurrentStats;
        // Adds Amount to whichever stat Stat names and writes the stats back.
        stats.SetStat(Stat,stats.GetStat(Stat) + Amount);
        monster.CurrentStats = stats;
    }
}
