using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Combat in the test arena (host/Scenes.Combat.cs), played from the game's own test start with its party of level-10 monsters:
// a strong wild pack roams left of the start, a keeper waits right of it, a weak pack roams further right, a champion guards the
// far end.
public class CombatTests
{
	static CombatController Combat { get { return CombatController.Instance; } }
	static CombatUIController UI { get { return CombatUIController.Instance; } }
	static PlayerController Player { get { return PlayerController.Instance; } }

	static bool InCombat { get { return GameStateManager.Instance.IsCombat(); } }

	static bool Fighting
	{
		get { return InCombat && Combat.State.CurrentState.ID <= CombatController.CombatStates.ActionFinishedDelay; }
	}

	// The fight is decided: won when the victory screen shows.
	static bool Won
	{
		get { return Combat.State.IsState(CombatController.CombatStates.VictoryScreen); }
	}

	static Harness Arena()
	{
		Harness game = new Harness(firstScene: Scenes.Arena);
		game.Run("wait 1");
		return game;
	}

	// Wild monsters wander: walk towards them until one is touched, then wait for the pre-battle menu.
	static void WalkIntoFight(Harness game, string direction)
	{
		for (int i = 0; i < 100 && !InCombat; i++)
			game.Run("hold " + direction + " 0.1");
		Assert.True(InCombat);
		game.Run("wait 1.5");
	}

	// Waits frame by frame until the condition holds (at most the given game time).
	static void Until(Harness game, Func<bool> condition, float seconds = 30f)
	{
		for (int i = 0; i < seconds * 60 && !condition(); i++)
			game.Run("wait 0.016");
		Assert.True(condition());
	}

	static bool Asked()
	{
		return (UI.Menu.MenuList.IsSelecting && UI.Menu.MenuList.InputEnabled) || (Combat.TargetSelector.IsSelecting && !Combat.TargetSelector.IsEnemyInfo)
			|| (UI.StartMenu.MonsterMenu.IsSelecting && UI.StartMenu.MonsterMenu.InputEnabled)
			|| (UI.StartMenu.Menu.IsSelecting && UI.StartMenu.Menu.InputEnabled);
	}

	// Plays the player's side until the fight is decided: whenever the game asks, the highlighted choice is confirmed (the first
	// skill, the first target, the first backup). The observer sees every step.
	static void Fight(Harness game, Action observe = null)
	{
		for (int i = 0; i < 40000 && Fighting; i++)
		{
			game.Run(Asked() ? "press Confirm" : "wait 0.05");
			if (observe != null && Fighting)
				observe();
		}
		Assert.False(Fighting);
	}

	// Confirms the end screens and popups until the player is back in the map.
	static void Continue(Harness game)
	{
		for (int i = 0; i < 30 && (InCombat || GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic)); i++)
			game.Run("press Confirm\nwait 1");
		Assert.True(GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring));
	}

	static int Loot()
	{
		InventoryManager inventory = Player.Inventory;
		return new[] { inventory.CombatConsumables, inventory.Consumables, inventory.Equipment, inventory.Eggs, inventory.CraftMaterials,
			inventory.Catalysts }.Sum(items => items.Sum(i => i.Quantity));
	}

	// A value the result screen shows, read from its text.
	static string Shown(string text)
	{
		return UI.ResultScreen.transform.Find(text).GetComponent<tk2dTextMesh>().text;
	}

	static int SmokeBombs()
	{
		InventoryItem bombs = Player.Inventory.GetSmokeBombs();
		return bombs == null ? 0 : bombs.Quantity;
	}

	[Fact]
	public void TouchingWildMonstersOpensThePreBattleMenuToRetreatOrPickTheFighters()
	{
		using (Harness game = Arena())
		{
			WalkIntoFight(game, "Left");
			Assert.Equal("StrongPack", Combat.CurrentEncounter.name);
			string screen = game.Screen();
			foreach (string entry in new[] { "Start", "Select Monster", "Retreat (x2)", "Blob", "Koi", "Pebblet", "Lvl 6" })
				Assert.Contains(entry, screen);

			// Retreat asks first, then uses a smoke bomb: back in the map, no gold lost.
			game.Run("press Down 2\npress Confirm\nwait 0.5");
			Assert.Contains("Use Smoke Bomb to retreat out of combat?", game.Screen());
			game.Run("press Confirm\nwait 2");
			Assert.False(InCombat);
			Assert.Equal(1, SmokeBombs());
			Assert.Equal(2500, Player.Gold);

			// Select Monster: the picks give the order of the three fighters; the third pick starts the fight.
			WalkIntoFight(game, "Left");
			Assert.Contains("Retreat (x1)", game.Screen());
			List<Monster> active = Player.Monsters.Active;
			game.Run("press Down\npress Confirm\nwait 0.5\npress Right\nwait 0.2\npress Confirm\nwait 0.2\npress Down\nwait 0.2\npress Confirm\nwait 0.2\npress Left\nwait 0.2\npress Confirm");
			Until(game, Asked);
			Assert.Equal(new[] { active[3], active[4], active[1] }, Combat.PlayerMonsters);
			Assert.True(Combat.IsPlayerTurn);
			Assert.Equal(active[3], Combat.CurrentMonster);
			Assert.Contains("Player Turn", game.Screen());
		}
	}

	[Fact]
	public void TurnsPlaySkillsOnTargetsThenTheEnemyAIAndUpkeepEffects()
	{
		using (Harness game = Arena())
		{
			WalkIntoFight(game, "Left");
			List<Monster> active = Player.Monsters.Active;
			Monster emberling = active[5];
			// Emberling first: its Ember burns.
			game.Run("press Down\npress Confirm\nwait 0.5\npress Right\nwait 0.2\npress Down 2\nwait 0.2\npress Confirm\nwait 0.2\npress Left\nwait 0.2\npress Confirm\nwait 0.2\npress Up\nwait 0.2\npress Confirm");
			Until(game, Asked);
			Assert.Equal(emberling, Combat.CurrentMonster);
			Monster blob = Combat.Enemies[0];
			int mana = emberling.CurrentMana;

			game.Run("press Confirm\nwait 0.5");
			Assert.Contains("Lvl 6 Blob", game.Screen());
			game.Run("press Confirm");
			Until(game, () => emberling.UsedActions.Count == 1);
			Assert.True(blob.CurrentHealth < blob.MaxHealth);
			Assert.True(blob.BuffManager.HasDebuff(BuffManager.DebuffType.Burn));
			Assert.Equal(mana - 12, emberling.CurrentMana);
			Assert.Equal(1, Combat.ComboMeter.HitCounter);
			string screen = game.Screen();
			Assert.Contains("Ember", screen);
			Assert.Contains("1 Hit!", screen);

			// The other two act, each hit raising the combo; then the enemies' turn starts with their upkeep: the burn hurts the
			// Blob before anyone acts.
			Until(game, Asked);
			game.Run("press Confirm\nwait 0.5\npress Confirm");
			Until(game, Asked);
			Monster last = Combat.CurrentMonster;
			game.Run("press Confirm\nwait 0.5\npress Confirm");
			Until(game, () => last.UsedActions.Count == 1);
			Assert.Equal(4, Combat.ComboMeter.HitCounter);
			int beforeUpkeep = blob.CurrentHealth;
			Until(game, () => !Combat.IsPlayerTurn && Combat.State.IsState(CombatController.CombatStates.MonsterTurn));
			Assert.True(blob.CurrentHealth < beforeUpkeep);
			Assert.Equal(0, Combat.ComboMeter.HitCounter);

			// The enemy AI plays an action for each enemy, then the player's turn comes round again.
			Until(game, () => Combat.IsPlayerTurn && Asked());
			Assert.Equal(1, Combat.TurnCount);
			Assert.All(Combat.Enemies, enemy => Assert.NotEmpty(enemy.UsedActions));
			screen = game.Screen();
			Assert.Contains("Enemy Turn", screen);
			Assert.Contains("Player Turn", screen);

			// Special buffs count once from the base stats: after two, the stats are what a full recount gives.
			emberling.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Wound);
			emberling.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge);
			MonsterStats stats = emberling.CurrentStats;
			emberling.CalculateCurrentStats();
			Assert.Equal(stats, emberling.CurrentStats);
		}
	}

	[Fact]
	public void PassivesChangeTheNumbersWhereTheirHooksSay()
	{
		using (Harness game = Arena())
		{
			// The keeper's monsters: Bulwark shields at the start of combat, Keen Eye raises the critical chance, Relentless lowers
			// the mana costs, the element passives weaken or strengthen the hits of an element.
			game.Run("hold Right 0.8\npress Interact\nwait 1");
			Assert.Contains("Show me what your monsters can do!", game.Screen());
			game.Run("press Confirm\nwait 2\npress Confirm");
			Assert.True(Combat.CurrentEncounter.IsKeeperBattle);
			Monster galecat = Combat.Enemies[0], pebblet = Combat.Enemies[1], blob = Combat.Enemies[2];
			Until(game, () => pebblet.Shield > 0);
			Assert.Equal(Mathf.RoundToInt(pebblet.GetStat(EStat.Defense) * 0.5f), pebblet.Shield);
			Assert.Equal(0.15f, galecat.CurrentStats.critChance, 3);
			Monster emberling = Combat.BackupEnemies.First(m => m.Name == "Emberling");
			BaseAction ember = emberling.SkillManager.Actions[0];
			Assert.Equal(Mathf.RoundToInt(ember.Mana * 0.8f), ember.GetManaCost(emberling));
			Assert.Equal(1.5f, blob.SkillManager.GetDamageMultiplier(EElement.Fire, EElement.Magical), 3);
			Assert.Equal(0.5f, emberling.SkillManager.GetDamageMultiplier(EElement.Fire, EElement.Magical), 3);
		}
	}

	[Fact]
	public void ItemsHealInCombatAndEnemyInfoShowsAnEnemy()
	{
		using (Harness game = Arena())
		{
			WalkIntoFight(game, "Left");
			game.Run("press Confirm");
			Until(game, Asked);
			Monster acting = Combat.CurrentMonster;
			int potions = Player.Inventory.CombatConsumables.First(i => i.Item.Name == "Potion").Quantity;

			// Items lists the combat consumables; the potion heals the ally chosen.
			game.Run("press Left\npress Down\npress Confirm\nwait 0.5");
			Assert.True(UI.ItemMenu.IsOpen);
			string screen = game.Screen();
			Assert.Contains("Smoke Bomb", screen);
			Assert.Contains("Potion", screen);
			game.Run("press Down\npress Confirm\nwait 0.5");
			Monster target = Combat.PlayerMonsters[0];
			target.CurrentHealth = target.MaxHealth / 2;
			game.Run("press Confirm");
			Until(game, () => Combat.CurrentMonster != acting);
			Assert.True(target.CurrentHealth > target.MaxHealth / 2);
			Assert.Equal(potions - 1, Player.Inventory.CombatConsumables.First(i => i.Item.Name == "Potion").Quantity);
			Assert.Contains("Heal!", game.Screen());

			// Enemy Info: the chosen enemy's level, health, mana, weakness and resistance; the direction keys go to the next enemy.
			Until(game, Asked);
			game.Run("press Left\npress Down 2\npress Confirm\nwait 0.5");
			Assert.True(Combat.TargetSelector.IsEnemyInfo);
			screen = game.Screen();
			foreach (string entry in new[] { "Lvl 6 Blob", "717/717", "77/77", "Weak", "Resist" })
				Assert.Contains(entry, screen);
			game.Run("press Right\nwait 0.5");
			Assert.Contains("Lvl 6 Pebblet", game.Screen());
			game.Run("press Cancel\nwait 0.5");
			Assert.False(Combat.TargetSelector.IsSelecting);
			Assert.False(UI.Menu.MenuList.IsLocked);
		}
	}

	[Fact]
	public void WinningGivesStarsLootGoldAndExperienceLosingCostsGold()
	{
		using (Harness game = Arena())
		{
			// Lost: every fighter down; back in the map, three times the pack's gold reward gone.
			WalkIntoFight(game, "Left");
			MonsterEncounter strong = Combat.CurrentEncounter;
			int penalty = 3 * strong.DeterminedEnemies.Sum(m => m.GetGoldReward());
			game.Run("press Confirm\nwait 2");
			Fight(game);
			Assert.False(Won);
			Until(game, () => !InCombat);
			game.Run("wait 1");
			Assert.Equal(2500 - penalty, Player.Gold);
			Assert.Contains("Lost Battle!", game.Screen());
			Assert.False(strong.IsCompleted);
			Continue(game);

			// Won: the victory screen, then the result with its stars, loot and gold, then the experience. The Spirit Wolf stood
			// one point short of its next level.
			WalkIntoFight(game, "Right");
			MonsterEncounter weak = Combat.CurrentEncounter;
			Assert.Equal("WeakPack", weak.name);
			Monster wolf = Player.Monsters.Active[2];
			wolf.CurrentExp = wolf.ExpNeeded - 1;
			int gold = Player.Gold, items = Loot();
			game.Run("press Confirm\nwait 2");
			Fight(game);
			Assert.True(Won);
			Assert.Contains("Victory!", game.Screen());
			Until(game, () => Combat.State.IsState(CombatController.CombatStates.ResultScreen));
			int reward = Combat.Enemies.Sum(m => m.GetGoldReward());
			int exp = Combat.Enemies.Sum(m => m.GetExpReward());
			game.Run("wait 4");
			Assert.InRange(Combat.CombatResult.StarsGained, 1, 5);
			Assert.Contains("Rare Loot Chance:", game.Screen());
			// The gold given is the enemies' gold scaled by the bonus the screen shows.
			float bonus = Combat.CombatResult.GoldBonus;
			Assert.Equal(Mathf.RoundToInt(bonus * 100f) + "%", Shown("TextGoldBonusValue"));
			int given = Mathf.RoundToInt(reward * bonus);
			game.Run("press Confirm\nwait 1");
			Assert.Contains(given + "G", game.Screen());
			Assert.Equal(gold + given, Player.Gold);
			Assert.True(Loot() > items);
			game.Run("press Confirm\nwait 3");
			Assert.True(Combat.State.IsState(CombatController.CombatStates.ExpScreen));
			string screen = game.Screen();
			Assert.Contains("Exp reward: " + exp, screen);
			Assert.Equal(11, wolf.Level);
			Assert.Contains("Lvl 11", screen);
			Assert.All(Player.Monsters.Active.Where(m => m != wolf), m => Assert.Equal(exp, m.CurrentExp));
			Continue(game);
			Assert.False(UI.ExpScreen.gameObject.activeSelf);

			// The pack stays beaten: it is recorded as solved and the way right is free.
			Assert.True(weak.IsCompleted);
			Assert.True(ProgressManager.Instance.ContainsSolvedEncounter(Scenes.Arena, weak.ID));
			game.Run("hold Right 2");
			Assert.False(InCombat);

			// With the sanctuary shifted, the beaten pack of two spawns again, as the cheat menu's respawn does.
			ProgressManager.Instance.SetBool("SanctuaryShifted", true);
			weak.SpawnEnemies();
			Assert.Equal(2, weak.DeterminedEnemies.Count);
		}
	}

	[Fact]
	public void KeeperBattlesBringBackupsInAndChampionsRecordTheirScore()
	{
		using (Harness game = Arena())
		{
			// The keeper's challenge is a scripted battle: six monsters a side, three of each in reserve.
			game.Run("hold Right 0.8\npress Interact\nwait 1\npress Confirm\nwait 2");
			Assert.True(Combat.CurrentEncounter.IsKeeperBattle);
			Assert.Equal(3, Combat.Enemies.Count);
			Assert.Equal(3, Combat.BackupEnemies.Count);
			game.Run("press Confirm");
			Until(game, Asked);
			Assert.Equal(3, Combat.BackupPlayerMonsters.Count);
			Assert.True(UI.PlayerBackupMonsters.gameObject.activeSelf);
			Assert.True(UI.Menu.MenuList.Lists[0][1].IsDisabled);

			// Fallen monsters make way for backups on both sides.
			List<Monster> enemyBackups = new List<Monster>(Combat.BackupEnemies);
			List<Monster> playerBackups = new List<Monster>(Combat.BackupPlayerMonsters);
			bool enemyBackupIn = false, playerBackupIn = false, chose = false;
			Fight(game, () =>
			{
				enemyBackupIn |= Combat.Enemies.Intersect(enemyBackups).Any();
				playerBackupIn |= Combat.PlayerMonsters.Intersect(playerBackups).Any();
				chose |= UI.StartMenu.IsBackupSelect;
			});
			Assert.True(enemyBackupIn);
			Assert.True(chose);
			Assert.True(playerBackupIn);
			bool won = Won;
			Continue(game);
			Assert.Contains(won ? "Well fought, keeper!" : "Train them well and come back.", game.Screen());

			// Past the weak pack, the champion at the far end: beating it records its score, the stars of the fight.
			WalkIntoFight(game, "Right");
			game.Run("press Confirm");
			Fight(game);
			Continue(game);
			WalkIntoFight(game, "Right");
			Assert.True(Combat.CurrentEncounter.IsChampion);
			Monster minitaur = Assets.Minitaur.GetComponent<Monster>();
			Assert.False(ProgressManager.Instance.WasChampionKilled(minitaur));
			Func<List<GameObject>, int> held = rewards => rewards.Sum(r => Player.Inventory.GetItemQuantity(r.GetComponent<BaseItem>()));
			int common = held(minitaur.RewardsCommon), rare = held(minitaur.RewardsRare);
			// A quick win earns more than two stars, so the loot is common and rare.
			foreach (Monster enemy in Combat.Enemies)
				enemy.CurrentHealth = 1;
			game.Run("press Confirm");
			Fight(game);
			Assert.True(Won);
			Until(game, () => Combat.State.IsState(CombatController.CombatStates.ResultScreen));
			// The loot given is what the result screen shows.
			game.Run("wait 4");
			Assert.Contains("Common Loot Amount:", game.Screen());
			string shownCommon = Shown("TextGoldBonusValue"), shownRare = Shown("TextRareLootValue");
			game.Run("press Confirm\nwait 1");
			Assert.Equal(shownCommon, (held(minitaur.RewardsCommon) - common).ToString());
			Assert.Equal(shownRare, (held(minitaur.RewardsRare) - rare).ToString());
			Assert.Equal(Combat.CombatResult.StarsGained, ProgressManager.Instance.GetChampionScore(minitaur));
			Assert.True(ProgressManager.Instance.WasChampionKilled(minitaur));
			Continue(game);
		}
	}
}
