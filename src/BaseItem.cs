/*
 * Base inventory item that supplies menu-list display data: a localized name, a price shown as
 * gold text, and virtual icon, type, tooltip and inventory-use hooks whose defaults subclasses
 * replace.
 */
using UnityEngine;

public class BaseItem : Referenceable, IMenuListDisplayable {
	public string Name;
	public int Price;
	
	public virtual string GetIcon() {
		return "icon_weapon";
	}
	
	public virtual string GetName() {
		return Utils.LocalizeString(Name);
	}

	public virtual string GetItemType() {
		return "undefined";
	}
	
	/// <summary>
	/// The price digits come first, then "G" passed through GameDefines.FormatTextAsGold, so a
	/// Price of 50 shows as 50 followed by the formatted G.
	/// </summary>
	public string GetInfoText() {
		return Price.ToString() + GameDefines.FormatTextAsGold("G");
	}

	public string GetIconInfo() {
		return string.Empty;
	}

	public virtual string GetTooltip(int variation) {
		return string.Empty;
	}
	
	public virtual bool CanUseInInventory() {
		return false;
	}
	
	public virtual void Use() {
	}
}
