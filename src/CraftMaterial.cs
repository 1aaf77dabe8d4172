/*
 * Crafting ingredient with a fixed craftable icon, a localized type label, and its localized
 * Description as tooltip.
 */
using UnityEngine;

public class CraftMaterial : BaseItem {
	[TextArea(2,5)]public string Description;
	
	public override string GetIcon() {
		return "icon_craftable";
	}
	
	public override string GetItemType() {
		return Utils.LOCA("Craft Material", ELoca.UI);
	}
	
	public override string GetTooltip(int variation) {
		return Utils.LocalizeString(Description);
	}
}
