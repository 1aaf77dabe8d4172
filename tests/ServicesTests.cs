using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The NPC services, played in the town (started directly: the map boots MainScene, which sets up the test party - gold 2500, at
// level 10 Active = Galecat, Ninki Nanka, Spirit Wolf, Pebblet, Ninki, Emberling - and comes back to it). The services stand on the
// floor from west to east: trader (tile 6), smith (10), army keeper (14), duel master (18), champions' keeper (22), arena master (26),
// renamer (30); the champions Minitaur (46), Monk (62) and Ninki Nanka (78) wait further east.
public class ServicesTests
{
	static Harness Town()
	{
		Harness game = new Harness(firstScene: Scenes.Town);
		game.Run("wait 1");
		return game;
	}

	// Walks to the keeper standing at tile: the player covers about 31 units in the first 0.3 seconds, then 122 units a second.
	static void WalkTo(Harness game, int tile)
	{
		float distance = tile * 16 + 8 - PlayerController.Instance.transform.position.x;
		float seconds = Mathf.Abs(distance) < 31f ? 0.3f * Mathf.Abs(distance) / 31f : 0.3f + (Mathf.Abs(distance) - 31f) / 122f;
		game.Run("hold " + (distance < 0f ? "Left " : "Right ") + seconds.ToString(CultureInfo.InvariantCulture) + "\nwait 0.3");
	}

	// Confirms whatever the fight asks (the start menu, each monster's first skill on the first enemy, the result screens) until the
	// player explores again.
	static void Fight(Harness game)
	{
		game.Run("wait 1");
		for (int i = 0; i < 3000 && State != GameStateManager.GameStates.Exploring; i++)
			game.Run("press Confirm\nwait 0.3");
		Assert.Equal(GameStateManager.GameStates.Exploring, State);
	}

	static GameStateManager.GameStates State
	{
		get { return GameStateManager.Instance.State.CurrentState.ID; }
	}

	static InventoryManager Inventory
	{
		get { return PlayerController.Instance.Inventory; }
	}

	static int Count(GameObject item)
	{
		return Inventory.GetItemQuantity(item.GetComponent<BaseItem>());
	}

	static void BeatChampions(params GameObject[] champions)
	{
		foreach (GameObject champion in champions)
			ProgressManager.Instance.ChampionKilled(champion.GetComponent<Monster>(), 1);
	}

	[Fact]
	public void TheTraderSellsTheGoodsOfTheRankForGoldAndBuysForHalfThePrice()
	{
		using (Harness game = Town())
		{
			WalkTo(game, 6);
			game.Run("press Interact\nwait 1");
			string screen = game.Screen();
			foreach (string option in new[] { "Trade", "Buy", "Sell", "Cancel" })
				Assert.Contains(option + "\n", screen);
			game.Run("press Confirm\nwait 1");
			screen = game.Screen();
			// A Keeper Aspirant sees the basic goods; the loot boxes and shift stones wait for a Keeper Novice.
			Assert.Contains("Iron Ore\n20G", screen);
			Assert.Contains("Blob Egg\n150G", screen);
			Assert.DoesNotContain("Loot Box", screen);
			Assert.Equal(5, UIController.Instance.TradeMenu.MenuList.DisplayableItemCount);

			// Two iron ores: the quantity goes up twice and down once, and the price follows it.
			game.Run("press Down\npress Confirm\nwait 0.5\npress Right\npress Right\nwait 0.2");
			Assert.Contains("x 3\n= 60G", game.Screen());
			game.Run("press Left\nwait 0.2\npress Confirm\nwait 0.5");
			Assert.Equal(2460, PlayerController.Instance.Gold);
			Assert.Equal(2, Count(Assets.IronOre));
			Assert.Contains("2460", game.Screen());

			// Selling lists what the player carries (Apple, Level Badge, Smoke Bomb, Potion, Iron Ore) at half the price.
			game.Run("press Cancel\nwait 0.5\npress Interact\nwait 1\npress Down\npress Confirm\nwait 1");
			Assert.Contains("Iron Ore\nx2 - 10G", game.Screen());
			game.Run("press Down 4\npress Confirm\nwait 0.5\npress Right\nwait 0.2\npress Confirm\nwait 0.5\npress Cancel\nwait 0.5");
			Assert.Equal(2480, PlayerController.Instance.Gold);
			Assert.Equal(0, Count(Assets.IronOre));
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}

	[Fact]
	public void TheSmithUpgradesWornEquipmentWithTheMaterials()
	{
		using (Harness game = Town())
		{
			Inventory.AddItem(Assets.IronOre.GetComponent<BaseItem>(), 2);
			Inventory.AddItem(Assets.FaeDust.GetComponent<BaseItem>(), 1);
			Monster galecat = PlayerController.Instance.Monsters.Active[0];
			Assert.Equal(Assets.WoodenSword, galecat.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon).gameObject);
			WalkTo(game, 10);
			game.Run("press Interact\nwait 1");
			string screen = game.Screen();
			Assert.Contains("Wooden Sword+1", screen);
			Assert.Contains("Iron Ore\n2/2", screen);
			Assert.Contains("Fae Dust\n1/1", screen);
			game.Run("press Confirm\nwait 0.5");
			Assert.Contains("Upgrade?", game.Screen());
			game.Run("press Confirm\nwait 0.5");
			Assert.Equal(Assets.WoodenSword2, galecat.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon).gameObject);
			Assert.Equal(0, Count(Assets.IronOre));
			Assert.Equal(0, Count(Assets.FaeDust));
			// The next sword in the list lacks the materials now.
			Assert.Contains("Iron Ore\n0/2", game.Screen());
			Assert.True(UIController.Instance.UpgradeMenu.ItemList.CurrentSelected.IsDisabled);
		}
	}

	[Fact]
	public void ADonatedMonsterJoinsTheArmyAndItsStrengthReachesTheFirstMilestone()
	{
		using (Harness game = Town())
		{
			Monster galecat = PlayerController.Instance.Monsters.Active[0];
			int potions = Count(Assets.Potion);
			WalkTo(game, 14);
			game.Run("press Interact\nwait 1");
			Assert.Contains("Army Strength:\n    0\n", game.Screen());
			// Donate Monster, the first one offered (Galecat), confirm; the keeper thanks and the donation's rewards follow.
			game.Run("press Down\npress Confirm\nwait 0.5\npress Confirm\nwait 0.5\npress Confirm\nwait 2.5\npress Confirm\nwait 0.5");
			Assert.Contains("Reward", game.Screen());
			// The strength counts up to 45 ((5 + 10) * (2 + 1) * 1.0) within a second and passes the first goal of 40.
			game.Run("press Confirm\nwait 5");
			string screen = game.Screen();
			Assert.Contains("Army Strength:\n    45\n", screen);
			Assert.Contains("reached the strength goal of 40!", screen);
			game.Run("press Confirm\nwait 0.5\npress Confirm\nwait 0.5");

			Assert.Single(ProgressManager.Instance.MonsterArmy);
			Assert.Equal(galecat.ID, ProgressManager.Instance.MonsterArmy[0].MonsterId);
			Assert.Equal(10, ProgressManager.Instance.MonsterArmy[0].Level);
			Assert.DoesNotContain(galecat, PlayerController.Instance.Monsters.Active);
			Assert.Equal(45, ProgressManager.Instance.DisplayedMonsterArmyStrength);
			Assert.Equal(1, ProgressManager.Instance.MonsterArmyRewardsClaimed);
			// One potion among the monster's common rewards, one for the milestone.
			Assert.Equal(potions + 2, Count(Assets.Potion));
			Assert.Contains("Next Reward:\n    100\n", game.Screen());
			Assert.False(UIController.Instance.MonsterArmy.MenuList.IsLocked);
		}
	}

	[Fact]
	public void AShiftedEggIsCappedAtTheHighestHatchableLevelButPaysForTwentyLevelsTwice()
	{
		using (Harness game = Town())
		{
			GameObject egg = Assets.EggOf[Assets.Blob];
			Inventory.AddItem(egg.GetComponent<BaseItem>(), 1, (int)EShift.Light);
			int gold = PlayerController.Instance.Gold;
			WalkTo(game, 14);
			game.Run("press Interact\nwait 1\npress Confirm\nwait 0.5\npress Confirm\nwait 0.5\npress Confirm\nwait 2.5\npress Confirm\nwait 0.5");
			Assert.Empty(Inventory.Eggs);
			MonsterArmyEntry entry = ProgressManager.Instance.MonsterArmy.Single();
			Assert.Equal(Assets.Blob.GetComponent<Monster>().ID, entry.MonsterId);
			Assert.Equal((int)EShift.Light, entry.Shift);
			// The party's highest level is 10, so eggs hatch at 9 at most.
			Assert.Equal(9, entry.Level);
			// Half the egg's price (150), 50 for each of the 20 levels, doubled for the shift.
			Assert.Equal(gold + (75 + 20 * 50) * 2, PlayerController.Instance.Gold);
		}
	}

	[Fact]
	public void TheDuelMasterOffersHisChallengesInOrderAndRewardsTheFirstWinOnce()
	{
		using (Harness game = Town())
		{
			BeatChampions(Assets.Minitaur, Assets.Monk, Assets.NinkiNanka);
			int potions = Count(Assets.Potion);
			WalkTo(game, 18);
			game.Run("press Interact\nwait 1");
			MenuList list = UIController.Instance.DuelChallenge.MenuList;
			string screen = game.Screen();
			Assert.Contains("Beginner's Team\nElemental Team\nMaster's Team", screen);
			Assert.DoesNotContain("(done)", screen);
			Assert.False(list.Lists[0][0].IsDisabled);
			Assert.True(list.Lists[0][1].IsDisabled);
			Assert.True(list.Lists[0][2].IsDisabled);

			game.Run("press Confirm");
			Assert.Equal(GameStateManager.GameStates.Combat, State);
			Assert.True(CombatController.Instance.CurrentEncounter.IsKeeperBattle);
			Fight(game);
			Assert.True(CombatController.Instance.WonCombat);
			// His words, then the reward, given once: the challenge is marked done.
			game.Run("wait 3\npress Confirm\nwait 3\npress Confirm\nwait 1");
			Assert.Contains("Obtained 3x Potion", game.Screen());
			Assert.True(ProgressManager.Instance.GetBool("DuelBeginner"));
			Assert.Equal(potions + 3, Count(Assets.Potion));
			game.Run("press Confirm\nwait 0.5");

			WalkTo(game, 18);
			game.Run("press Interact\nwait 1");
			Assert.Contains("(done)", game.Screen());
			Assert.False(list.Lists[0][1].IsDisabled);
			Assert.True(list.Lists[0][2].IsDisabled);

			// Beating the same team again gives nothing more.
			game.Run("press Confirm");
			Fight(game);
			game.Run("wait 3\npress Confirm\nwait 3\npress Confirm\nwait 1");
			Assert.DoesNotContain("Obtained", game.Screen());
			Assert.Equal(potions + 3, Count(Assets.Potion));
		}
	}

	[Fact]
	public void TheChampionsKeeperListsTheBeatenChampionsWithTheirScoresAndStartsARematch()
	{
		using (Harness game = Town())
		{
			ProgressManager.Instance.ChampionKilled(Assets.Minitaur.GetComponent<Monster>(), 1);
			ProgressManager.Instance.ChampionKilled(Assets.Monk.GetComponent<Monster>(), 3);
			WalkTo(game, 22);
			game.Run("press Interact\nwait 1");
			// The last champion beaten comes first, at the passive's rematch level or the player's spawn level (12) if higher.
			Assert.Contains("Monk\nLvl 12\nMinitaur\nLvl 12", game.Screen());
			MenuList list = UIController.Instance.ChampionChallenge.MenuList;
			ChampionSummary monk = list.Lists[0][0].GetComponent<ChampionSummary>();
			ChampionSummary minitaur = list.Lists[0][1].GetComponent<ChampionSummary>();
			Assert.Equal(new[] { true, true, true }, monk.Stars.Select(star => star.color != GameDefines.Gray));
			Assert.Equal(new[] { true, false, false }, minitaur.Stars.Select(star => star.color != GameDefines.Gray));

			game.Run("press Confirm\nwait 0.5");
			Assert.Contains("Challenge Monk?", game.Screen());
			game.Run("press Confirm\nwait 1");
			Assert.Equal(GameStateManager.GameStates.Combat, State);
			Assert.True(CombatController.Instance.CurrentEncounter.IsChampionChallenge);
			Monster champion = CombatController.Instance.GetChampion();
			Assert.Equal("Monk", champion.Name);
			Assert.Equal(12, champion.Level);
		}
	}

	[Fact]
	public void TheArenaRunsRoundsOfThreeAtRisingLevelsAndPaysForTheLevelReached()
	{
		using (Harness game = Town())
		{
			WalkTo(game, 26);
			game.Run("press Interact\nwait 1");
			Assert.Contains("Start a new Infinity Arena run?", game.Screen());
			game.Run("press Confirm\nwait 2");
			InfinityArenaNPC arena = CombatController.Instance.InfinityArenaNPC;
			Assert.Equal(15, arena.CurrentLevel);
			Assert.Equal(3, CombatController.Instance.Enemies.Count);
			foreach (Monster enemy in CombatController.Instance.Enemies)
			{
				Assert.Equal(15, enemy.Level);
				Assert.True(Assets.Monsters.IndexOf(Assets.Monsters.First(m => m.GetComponent<Monster>().Name == enemy.Name)) >= 4);
			}
			Assert.InRange(CombatController.Instance.Enemies.Sum(enemy => enemy.DifficultyRating), 5, 8);

			// The test party (level 10) is no match for level 15: the round's monsters are left with one health each.
			foreach (Monster enemy in CombatController.Instance.Enemies)
				enemy.CurrentHealth = 1;
			for (int i = 0; i < 1000 && arena.CurrentLevel == 15; i++)
				game.Run("press Confirm\nwait 0.3");
			// The stars won raise the level, and the next round starts at once.
			int level = arena.CurrentLevel;
			Assert.InRange(level, 16, 20);
			game.Run("wait 2");
			Assert.Equal(GameStateManager.GameStates.Combat, State);
			Assert.All(CombatController.Instance.Enemies, enemy => Assert.Equal(level, enemy.Level));

			// Ending the run counts as the loss that ends it; the level reached pays (level - 12) / 3 common rewards and, from level
			// 20, (level - 15) / 5 loot boxes.
			game.Screen();
			game.Run("press Down 2\npress Confirm\nwait 1");
			Assert.Contains("You reached level " + level + " in the Infinity Arena!", game.Screen());
			int items = Inventory.Consumables.Concat(Inventory.CombatConsumables).Concat(Inventory.CraftMaterials).Sum(item => item.Quantity);
			game.Run("press Confirm\nwait 1");
			Assert.Contains("Reward", game.Screen());
			int gained = Inventory.Consumables.Concat(Inventory.CombatConsumables).Concat(Inventory.CraftMaterials).Sum(item => item.Quantity) - items;
			Assert.Equal((level - 12) / 3 + (level < 20 ? 0 : (level - 15) / 5), gained);
			game.Run("press Confirm\nwait 1");
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}

	[Fact]
	public void TheRenamerGivesTheChosenMonsterTheNewName()
	{
		using (Harness game = Town())
		{
			Monster galecat = PlayerController.Instance.Monsters.Active[0];
			WalkTo(game, 30);
			game.Run("press Interact\nwait 3\npress Confirm\nwait 3\npress Confirm\nwait 1");
			Assert.Contains("Rename a monster?", game.Screen());
			// Yes, then the first monster offered (Galecat); the name menu opens with its name and the cursor on OK.
			game.Run("press Confirm\nwait 1\npress Confirm\nwait 1");
			Assert.Contains("Rename Monster", game.Screen());
			// Seven backspaces clear "Galecat"; Z (row 3, column 6), e and d (row 1, columns 5 and 4), then OK.
			game.Run("press Cancel 7\npress Up\npress Left 2\npress Confirm\npress Up 2\npress Left\npress Confirm\npress Left\npress Confirm");
			game.Run("press Down 3\npress Right 2\npress Confirm\nwait 1");
			Assert.Contains("Name Zed?", game.Screen());
			game.Run("press Confirm\nwait 1");
			Assert.Equal("Zed", galecat.GetName());
			Assert.True(galecat.CustomName);
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}

	[Fact]
	public void TheRankFollowsTheChampionsBeatenAndOpensTheDuelCircleAndTheTradersBetterGoods()
	{
		using (Harness game = Town())
		{
			KeeperRank rank = PlayerController.Instance.Rank;
			WalkTo(game, 18);
			game.Run("press Interact\nwait 3");
			Assert.Contains("The Duel Circle is open to Keeper Novices. You are Keeper Aspirant: beat 3 more champions.", game.Screen());
			game.Run("press Confirm\nwait 0.5");
			Assert.False(UIController.Instance.DuelChallenge.IsOpen);

			// The champions east of the town, one after the other: the rank changes with the third.
			game.Run("hold Right 4\nwait 0.3");
			Fight(game);
			game.Run("hold Right 3.5\nwait 0.3");
			Fight(game);
			Assert.Equal(2, ProgressManager.Instance.ChampionScores.Count);
			Assert.Equal(EKeeperRank.KeeperAspirant, rank.GetKeeperRank());
			Assert.DoesNotContain("Rank increased!", game.Screen());
			game.Run("hold Right 3.5\nwait 0.3");
			Fight(game);
			Assert.Equal(EKeeperRank.KeeperNovice, rank.GetKeeperRank());
			Assert.Contains("Rank increased!\nYou ascended to Keeper Novice rank!\n- New items available at Traders\n- Duel Circle now available in the Keepers' Tower",
				game.Screen());

			// Back at the trader the loot boxes and shift stones are offered first.
			WalkTo(game, 6);
			game.Run("press Interact\nwait 1\npress Confirm\nwait 1");
			Assert.Contains("Loot Box\n50G\nShift Stone\n250G\nPotion", game.Screen());
		}
	}

	[Fact]
	public void TheSignpostAtTheTestStartLeadsToTheTownAndBack()
	{
		using (Harness game = new Harness(firstScene: "MainScene"))
		{
			game.Run("wait 1\nhold Right 0.6\nwait 0.3\npress Interact\nwait 1");
			Assert.Contains("To the Keepers' Tower?", game.Screen());
			game.Run("press Confirm\nwait 2");
			Assert.Equal(Scenes.Town, GameController.Instance.CurrentSceneName);
			Assert.Equal(56f, PlayerController.Instance.transform.position.x);
			game.Run("hold Left 0.5\nwait 0.3\npress Interact\nwait 1\npress Confirm\nwait 2");
			Assert.Equal("KeeperStronghold_Smith", GameController.Instance.CurrentSceneName);
		}
	}
}
