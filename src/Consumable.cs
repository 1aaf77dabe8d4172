/*
 * Inventory-usable item that by default needs a target, accepts any monster and uses its localized
 * Description as tooltip. Subclasses override NeedsTarget, CanBeUsedOnMonster and Use(Monster).
 */
using UnityEngine;

public class Consumable : BaseItem {
	public string Description;
	public string Icon = "icon_potion";
	
	public virtual bool NeedsTarget { get { return true; } }
	
	public virtual bool CanBeUsedOnMonster(Monster monster) {
		return true;
	}
	
	public virtual void Use(Monster monster) {
	}
	
	public override bool CanUseInInventory() {
		return true;
	}
	
	public override string GetIcon() {
		return Icon;
	}
	
	public override string GetItemType() {
		return Utils.LOCA("Consumable", ELoca.UI);
	}
	
	public override string GetTooltip(int variation) {
		return Utils.LocalizeString(Description);
	}
}
