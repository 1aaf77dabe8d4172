/*
 * Evolution item that holds an icon name and base and evolved monster objects, with a fixed
 * localized type label and tooltip.
 */
using UnityEngine;

public class Catalyst : BaseItem {
	public string Icon;
	public GameObject BaseMonster;
	public GameObject EvolveMonster;
	
	public override string GetIcon() {
		return Icon;
	}
	
	public override string GetItemType() {
		return Utils.LOCA("Catalyst", ELoca.UI);
	}
	
	public override string GetTooltip(int variation) {
		return Utils.LOCA("Required to evolve certain monsters", ELoca.ItemDescription);
	}
}
