/*
 * Runs an endless arena. After a confirmation popup, a run starts at level 15, and each round
 * fills an encounter with three random monsters whose difficulty ratings sum within
 * DifficultyRange. FinishInfinityArena shows a congratulation and rewards only when the level rose
 * above 15. Rewards grow with the level reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfinityArenaNPC : Interactable {

	public int CurrentLevel
	{
		get; set;
	}

	public MonsterEncounter Encounter;
	public IntRange DifficultyRange = new IntRange(4, 6);

	public GameObject LootBox;
	public List<GameObject> LowRewards;

	protected List<InventoryItem> commonRewards = new List<InventoryItem>();
	protected List<InventoryItem> rareRewards = new List<InventoryItem>();

	public override bool ConsumesInteraction()
	{
		return true;
	}

	public override void Interact()
	{
		PopupController.Instance.ShowRequest(Utils.LOCA("Infinity Arena", ELoca.UI), Utils.LOCA("Start a new Infinity Arena run?", ELoca.UI), StartArena);
	}

	protected override void Start()
	{
		if (GameController.Instance != null) {
			CombatController.Instance.InfinityArenaNPC = this;
		}
	}

	protected void StartArena()
	{
		CurrentLevel = 15;
		StartNewRound();
	}

	public void FinishInfinityArena()
	{
		if (CurrentLevel > 15) {
			PopupController.Instance.ShowMessage(Utils.LOCA("Infinity Arena", ELoca.UI), string.Format(Utils.LOCA("Congratulations!\nYou reached level {0} in the Infinity Arena!", ELoca.UI), GameDefines.FormatTextAsInfo(CurrentLevel.ToString())), GrantReward);
		} else {
			FinishArena();
		}
	}

	public void GrantReward()
	{
		var numCommons = 0;
		var numRares = 0;
		if (CurrentLevel < 20) {
			// Reward counts for example levels: level 18 gives 2 commons and no rares, level 30
			// gives 6 commons and 3 rares, and level 40 gives 10 commons and 5 rares.
			numCommons = (CurrentLevel-12)/3;
		} else if (CurrentLevel < 40) {
			numCommons = (CurrentLevel-12)/3;
			numRares = (CurrentLevel-15)/5;
		} else {
			numCommons = (CurrentLevel-20)/2;
			numRares = (CurrentLevel-25)/3;
		}

		for (int i = 0; i < numCommons; i++) {
			// When commonRewards holds exactly four entries, another copy of one of them is
			// picked. Otherwise a random LowRewards item is picked.
			if (commonRewards.Count == 4) {
				var index = Random.Range(0, 4);
				CombatController.Instance.AddRewardItem(commonRewards, commonRewards[index].Item, 1);
			} else {
				var index = Random.Range(0, LowRewards.Count);
				CombatController.Instance.AddRewardItem(commonRewards, LowRewards[index].GetComponent<BaseItem>(), 1);
			}
		}

		if (numRares > 0) {
			// All rares are given as loot boxes, numRares at once.
			CombatController.Instance.AddRewardItem(rareRewards, LootBox.GetComponent<BaseItem>(), numRares);
		}

		PopupController.Instance.ShowRewards(commonRewards, rareRewards, 0, FinishArena, true);
		commonRewards.Clear();
		rareRewards.Clear();
	}

	private void FinishArena()
	{
		CombatController.Instance.CleanupCombat();	
	}

	public void StartNewRound()
	{
		var difficulty = 0;
		var config = new MonsterEncounter.EncounterConfig();
		// Passing 2, 1 and 0 for the enemies still to pick reserves at least one rating point for
		// each later enemy.
		config.Monster = new GameObject[] {DetermineRandomEnemy(ref difficulty, 2), DetermineRandomEnemy(ref difficulty, 1), DetermineRandomEnemy(ref difficulty, 0)};
		config.level = CurrentLevel;
		Encounter.PredefinedMonsters = config;
		Encounter.StartCombat();
	}

	private GameObject DetermineRandomEnemy(ref int currentDifficulty, int enemyRemaining)
	{
		// Picking from index 4 onward skips the first four journal entries.
		var monster = GameController.Instance.MonsterJournalList[Random.Range(4, GameController.Instance.MonsterJournalList.Count)].GetComponent<Monster>();

		// Rejected picks retry recursively. For example, with range 4–6, a running total of 2 and
		// one enemy remaining, a rating-4 monster gives 7 > 6 and is rejected. The final pick must
		// also bring the total to at least Min.
		if (monster.DifficultyRating + currentDifficulty + enemyRemaining > DifficultyRange.Max) {
			return DetermineRandomEnemy(ref currentDifficulty, enemyRemaining);
		}
		if (enemyRemaining == 0 && monster.DifficultyRating + currentDifficulty < DifficultyRange.Min) {
			return DetermineRandomEnemy(ref currentDifficulty, enemyRemaining);
		}

		currentDifficulty = currentDifficulty + monster.DifficultyRating;

		return monster.gameObject;
	}
}
