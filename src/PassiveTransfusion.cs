/*
 * Whenever the monster regenerates mana, it heals itself by the amount times HealValue times its
 * heal multiplier, rounded.
 */
using UnityEngine;

public class PassiveTransfusion : PassiveSkill {
	
	public float HealValue = 2.5f;
	
	public override void OnManaRegenerated(Monster monster, int manaAmount) {
		monster.Heal(monster, Mathf.RoundToInt(manaAmount*HealValue*monster.CurrentStats.healMultiplicator),true,false,false);
	}
}
