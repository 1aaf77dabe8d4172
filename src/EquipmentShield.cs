/*
 * Equipment that shields its wearer either once at combat start or each time a buff arrives,
 * chosen by ShieldType. Each hook acts only for its own type, so an item triggers in one case
 * only.
 */
using UnityEngine;

public class EquipmentShield : Equipment
{
    public enum EShieldType
    {
        OnReceivingBuff,
        OnStartCombat
    }

    public int ShieldAmount;
    public EShieldType ShieldType;

    public override void OnCombatStart(Monster monster)
    {
        if(ShieldType == EShieldType.OnStartCombat)
        {            
            monster.AddShield(monster, GetShieldAmount(monster ));
        }
    }

    public override void OnReceiveBuff(Monster monster)
    {
        if (ShieldType == EShieldType.OnReceivingBuff)
        {            
            monster.AddShield(monster, GetShieldAmount(monster));
        }
    }

    /// <summary>
    /// Scales the base amount by the monster's shield multiplier and rounds it. Example: 20 with a
    /// multiplier of 1.5 gives 30.
    /// </summary>
    protected int GetShieldAmount(Monster monster)
    {
        return Mathf.RoundToInt( ShieldAmount * monster.CurrentStats.GetShieldMultiplicator(monster));
    }

    public override string GetTooltip(int variation)
    {
        string result = base.GetTooltip(variation);

        if(result != string.Empty)
        {
            result += "\n";
        }

        // The tooltip shows the unscaled ShieldAmount, not the value GetShieldAmount returns.
        switch(ShieldType)
        {
            case EShieldType.OnReceivingBuff:
                result += string.Format(Utils.LOCA("Shield self for {0} when receiving a buff", ELoca.UI), GameDefines.FormatTextAsInfo(ShieldAmount.ToString()));
                break;
            case EShieldType.OnStartCombat:
                result += string.Format(Utils.LOCA("Shield self for {0} at the start of combat",ELoca.UI), GameDefines.FormatTextAsInfo(ShieldAmount.ToString()));
                break;
        }
        return result;
    }
}
