/*
 * Battle item that holds an effect object, a retreat flag and an icon, plus an empty Use(Monster)
 * overload for subclasses. A non-empty Description, localized, becomes the tooltip. Otherwise the
 * tooltip is built from the effect object's action components.
 */
using UnityEngine;

public class CombatConsumable : BaseItem {
	public GameObject EffectAction;
	public string Description;
	public bool RetreatItem;
	public string Icon = "icon_potion";

	public virtual void Use(Monster target) { }
	
	public override string GetIcon() {
		return Icon;
	}
	
	public override string GetItemType() {
		return Utils.LOCA("Consumable", ELoca.UI);
	}
	
	public override string GetTooltip(int variation) {		
		if (Description != string.Empty)
			return Utils.LocalizeString(Description);
		
		// Fragments are appended in a fixed order: revive, then heal, then debuff removal. Each is
		// given the effect's BaseAction. A missing component adds nothing, so an effect with none
		// of these components gives an empty tooltip.
		string tooltip = string.Empty;
		ActionHeal healAction = EffectAction.GetComponent<ActionHeal>();
		ActionRevive reviveAction = EffectAction.GetComponent<ActionRevive>();
		if (reviveAction != null) {
			tooltip += reviveAction.GetTooltip(EffectAction.GetComponent<BaseAction>());
		}
		if (healAction != null) {
			tooltip += healAction.GetTooltip(EffectAction.GetComponent<BaseAction>());
		}
		ActionRemoveDebuff removeDebuffAction = EffectAction.GetComponent<ActionRemoveDebuff>();
		if (removeDebuffAction != null) {
			tooltip += removeDebuffAction.GetTooltip(EffectAction.GetComponent<BaseAction>());
		}

		return tooltip;
	}
}
