/*
 * At each upkeep of its owner, adds ChargeStacks Charge stacks to every living monster that
 * GetAlliedMonsters returns for the owner, and shows Charge as its overlay buff.
 */
using UnityEngine;

public class PassiveUtopia : PassiveSkill {

    public int ChargeStacks = 2;
	
	public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager) {
		return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
	}

	public override void OnMonsterUpkeep (Monster monster) {
		foreach(Monster teamMonster in CombatController.Instance.GetAlliedMonsters(monster)) {
			if(!teamMonster.IsDead()) {
				teamMonster.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge , ChargeStacks, true);
			}
		}
	}
}
