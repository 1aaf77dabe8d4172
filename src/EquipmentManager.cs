/*
 * Holds a monster's six equipment slots: two for weapons and four for accessories. The second
 * weapon slot and fourth accessory slot count only with the PassiveEquipmentSlot skill, whose
 * IsWeapon flag picks which one. Equip swaps an item in and recalculates the monster's stats.
 * ValidateEquipment empties slots the skill no longer allows. The other methods pass stat
 * calculation and combat or buff events to each equipped item, or copy the slots to and from save
 * data.
 */
using System;
using UnityEngine;

public class EquipmentManager : MonoBehaviour {
    /// <summary>
    /// Matches the six EquipmentSlot values. The loops in UpgradeEquipment and
    /// HasAccessoryTypeEquipped rely on it; the other loops use Equipment.Length.
    /// </summary>
    public int EquipmentCount {
        get {
            return 6;
        }
    }


    /// <summary>
    /// The values double as array indices: 0-1 are weapons, 2-5 are accessories.
    /// </summary>
    public enum EquipmentSlot {
        Weapon = 0,
        Weapon2,
        Accessorie1,
        Accessorie2,
        Accessorie3,
        Accessorie4
    }

    public Equipment[] Equipment { get; protected set; }

    public Equipment GetEquipment(EquipmentSlot slot) {
        return Equipment[(int)slot];
    }

    protected Monster monster;


    void Awake() {
        this.monster = GetComponent<Monster>();

        // One entry per slot, all null (empty) at the start.
        this.Equipment = new Equipment[Enum.GetNames(typeof(EquipmentSlot)).Length];
    }

    /// <summary>
    /// Returns 4 only when the passive skill exists and is not the weapon variant.
    /// </summary>
    public int GetAccessorieSlotCount() {
        PassiveEquipmentSlot passiveEquipmentSlot = monster.SkillManager.GetPassiveSkill(typeof(PassiveEquipmentSlot)) as PassiveEquipmentSlot;
        if (passiveEquipmentSlot != null && passiveEquipmentSlot.IsWeapon == false) {
            return 4;
        } else {
            return 3;
        }
    }

    public int GetWeaponSlotCount() {
        PassiveEquipmentSlot passiveEquipmentSlot = monster.SkillManager.GetPassiveSkill(typeof(PassiveEquipmentSlot)) as PassiveEquipmentSlot;
        if (passiveEquipmentSlot != null && passiveEquipmentSlot.IsWeapon == true) {
            return 2;
        } else {
            return 1;
        }
    }

    /// <summary>
    /// An item left in Weapon2 or Accessorie4 without the matching skill is unequipped. For a
    /// player's monster it goes back to the inventory.
    /// </summary>
    public void ValidateEquipment() {
        if (Equipment[(int)EquipmentSlot.Weapon2] != null && GetWeaponSlotCount() == 1) {
            Equipment excess = Equip(null, EquipmentSlot.Weapon2);
            if (monster.BelongsToPlayer) {
                PlayerController.Instance.Inventory.AddItem(excess, 1, 0);
            }
        }
        if (Equipment[(int)EquipmentSlot.Accessorie4] != null && GetAccessorieSlotCount() < 4) {
            Equipment excess = Equip(null, EquipmentSlot.Accessorie4);
            if (monster.BelongsToPlayer) {
                PlayerController.Instance.Inventory.AddItem(excess, 1, 0);
            }
        }
    }

    /// <summary>
    /// Replaces every slot holding this exact item with the Equipment on its UpgradesTo object.
    /// Stats are not recalculated here.
    /// </summary>
    public void UpgradeEquipment(Equipment equipment) {
        for (int i = 0; i < EquipmentCount; i++) {
            if (Equipment[i] == equipment) {
                Equipment[i] = equipment.UpgradesTo.GetComponent<Equipment>();
            }
        }
    }

    /// <summary>
    /// Returns what was in the slot (null if it was empty) so callers can pass it on. Stats are
    /// recalculated on every call, including when setting null.
    /// </summary>
    public Equipment Equip(Equipment newEquipment, EquipmentSlot slot) {
        Equipment oldEquipment = Equipment[(int)slot];
        Equipment[(int)slot] = newEquipment;
        monster.CalculateCurrentStats();
        return oldEquipment;
    }

    /// <summary>
    /// True if the other weapon slot holds an item of the same type. currentSlot is excluded so
    /// re-equipping in place doesn't count as a duplicate.
    /// </summary>
    public bool HasWeaponTypeEquipped(EquipmentSlot currentSlot, Equipment equipment) {
        for (int i = 0; i <= (int)EquipmentSlot.Weapon2; i++) {
            if (i != (int)currentSlot && Equipment[i] != null && Equipment[i].IsSameEquipmentType(equipment)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same check over the accessory slots 2-5.
    /// </summary>
    public bool HasAccessoryTypeEquipped(EquipmentSlot currentSlot, Equipment equipment) {
        for (int i = (int)EquipmentSlot.Accessorie1; i < EquipmentCount; i++) {
            if (i != (int)currentSlot && Equipment[i] != null && Equipment[i].IsSameEquipmentType(equipment)) {
                return true;
            }
        }
        return false;
    }

    public void CalculateMonsterStats() {
        for(int equipmentSlot = 0; equipmentSlot < Equipment.Length; equipmentSlot ++){
            if (Equipment[equipmentSlot] != null) {
                // The second weapon adds its stats at half strength (factor 0.5).
                Equipment[equipmentSlot].CalculateMonsterStats(monster, equipmentSlot == (int)EquipmentSlot.Weapon2 ? 0.5f : 1.0f);
            }
        }
    }

    public void OnCombatStart() {
        for(int equipmentSlot = 0; equipmentSlot < Equipment.Length; equipmentSlot ++){
            if (Equipment[equipmentSlot] != null) {
                Equipment[equipmentSlot].OnCombatStart(monster);
            }
        }
    }

    public void OnReceiveBuff() {
        for(int equipmentSlot = 0; equipmentSlot < Equipment.Length; equipmentSlot ++){
            if (Equipment[equipmentSlot] != null) {
                Equipment[equipmentSlot].OnReceiveBuff(monster);
            }
        }
    }

    public void SaveGame(MonsterSaveGameData saveGameData) {
        saveGameData.Weapon = GetEquipment(EquipmentSlot.Weapon);
        saveGameData.Weapon2 = GetEquipment(EquipmentSlot.Weapon2);
        saveGameData.Accessorie1 = GetEquipment(EquipmentSlot.Accessorie1);
        saveGameData.Accessorie2 = GetEquipment(EquipmentSlot.Accessorie2);
        saveGameData.Accessorie3 = GetEquipment(EquipmentSlot.Accessorie3);
        saveGameData.Accessorie4 = GetEquipment(EquipmentSlot.Accessorie4);
    }

    /// <summary>
    /// Each Equip call recalculates stats, so loading does so six times. A saved null empties its
    /// slot.
    /// </summary>
    public void LoadGame(MonsterSaveGameData saveGameData) {
        Equip(saveGameData.Weapon, EquipmentSlot.Weapon);
        Equip(saveGameData.Weapon2, EquipmentSlot.Weapon2);
        Equip(saveGameData.Accessorie1, EquipmentSlot.Accessorie1);
        Equip(saveGameData.Accessorie2, EquipmentSlot.Accessorie2);
        Equip(saveGameData.Accessorie3, EquipmentSlot.Accessorie3);
        Equip(saveGameData.Accessorie4, EquipmentSlot.Accessorie4);
    }
}
