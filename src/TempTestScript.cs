/*
 * On interaction, fills the current combat result with fixed values and opens the combat result
 * screen with them.
 */
using UnityEngine;

class TempTestScript : Interactable {

	public override void Interact()
	{
		var result = GameController.Instance.Combat.CombatResult;
		result.EnemyDifficulty = 3500;
		result.TurnsPlayed = 4;
		result.TurnPoints = 4200;
		result.MonsterActed = 1;
		result.MonsterHealthiness = 951;
		result.MonsterHealthinessPercent = 0.87f;
		result.TotalPoints = 8651;
		result.StarsGained = 4;
		result.OverkillDamagePercent = 1.05f;
		result.OverkillDamagePoints = 2100;

		UIController.Instance.CombatUI.ResultScreen.StartResultScreen();
	}

}
