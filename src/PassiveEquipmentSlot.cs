using UnityEngine;

/// <summary>
/// An extra equipment slot: a second weapon slot when IsWeapon, else a fourth accessory slot
/// (EquipmentManager).
/// </summary>
public class PassiveEquipmentSlot : PassiveSkill
{
    public bool IsWeapon;
}
