/*
 * Hatchable item whose name and tooltips are built from the Monster component on its Monster
 * object. If that object lacks the component, these calls throw a NullReferenceException.
 */
using UnityEngine;

public class Egg : BaseItem {
	public GameObject Monster;
	
	public override string GetIcon() {
		return "icon_egg";
	}
	
	public override string GetName() {
		return string.Format(Utils.LOCA("{0} Egg", ELoca.UI), Monster.GetComponent<Monster>().GetName());
	}

	public override string GetItemType() {
		return Utils.LOCA("Egg", ELoca.UI);
	}
	
	public override string GetTooltip(int variation) {
		// A variation of 1 gives the light-shifted wording and 2 the dark-shifted wording. Any
		// other value, including 0, gives the plain wording.
		if (variation == 1) {
			return string.Format(Utils.LOCA("Consumed to hatch a light-shifted {0}", ELoca.ItemDescription), Monster.GetComponent<Monster>().GetName());
		} else if (variation == 2) {
			return string.Format(Utils.LOCA("Consumed to hatch a dark-shifted {0}", ELoca.ItemDescription), Monster.GetComponent<Monster>().GetName());
		} else {
			return string.Format(Utils.LOCA("Consumed to hatch a {0}", ELoca.ItemDescription), Monster.GetComponent<Monster>().GetName());
		}
	}
	
	public override bool CanUseInInventory() {
		return true;
	}
}
