using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// New game, saving and continuing: a new game from the title menu through the intro, the autosaves on map changes and on quitting,
// and a save loaded back from the slot browser.
public class StoryTests
{
	const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ.-_^";

	// Moves on the name menu's keyboard (ten columns, three rows of letters over a row of Shift, Space, Back, OK) from OK, types the
	// name (the menu makes the first letter upper case and the rest lower case), goes back to OK and confirms it.
	static string Type(string name)
	{
		StringBuilder keys = new StringBuilder();
		int col = 7, row = 3;
		foreach (char c in name.ToUpperInvariant())
		{
			int i = Letters.IndexOf(c);
			keys.Append(Move(ref col, ref row, i % 10, i / 10)).Append("press Confirm\n");
		}
		return keys.Append(Move(ref col, ref row, 7, 3)).Append("press Confirm\nwait 0.5\npress Confirm\n").ToString();
	}

	// Sideways moves are made on a letter row: the bottom row's wide keys are one stop each.
	static string Move(ref int col, ref int row, int toCol, int toRow)
	{
		string vertical = toRow == row ? "" : "press " + (toRow < row ? "Up " : "Down ") + Math.Abs(toRow - row) + "\n";
		string sideways = toCol == col ? "" : "press " + (toCol < col ? "Left " : "Right ") + Math.Abs(toCol - col) + "\n";
		string keys = toRow == 3 ? sideways + vertical : vertical + sideways;
		col = toCol;
		row = toRow;
		return keys;
	}

	// From the title (without a save yet): New Game, the slot (down the first column), the hero's name, then the fade and the intro's
	// first words, until the familiar choice is open.
	static void NewGame(Harness game, string hero, int slot = 0)
	{
		game.ToMainMenu();
		game.Run("press Confirm\nwait 0.5\n" + (slot > 0 ? "press Down " + slot + "\n" : "") + "press Confirm\nwait 0.5");
		game.Run(Type(hero) + "wait 1.5\nwait 7.5");
	}

	// Picks the highlighted familiar, skips the ceremony (Cancel twice) and keeps the familiar's own name.
	static void ChooseAndSkip(Harness game)
	{
		game.Run("press Confirm\nwait 0.5\npress Confirm\nwait 0.5\npress Cancel\nwait 0.2\npress Cancel\nwait 0.5");
		game.Run("press Confirm\nwait 0.5\npress Confirm\nwait 1");
	}

	static SaveGameData ReadSave(int slot)
	{
		using (FileStream file = File.OpenRead(SaveGameManager.Instance.GetSavegamePath("Savegame" + (slot + 1) + ".dat")))
			return (SaveGameData)SaveGameManager.Instance.CreateBinaryFormatter().Deserialize(file);
	}

	static bool Flag(string name)
	{
		return ProgressManager.Instance.GetBool(name);
	}

	[Fact]
	public void NewGameStartsTheIntroWhereTheFamiliarIsChosenNamedAndFollows()
	{
		using (Harness game = new Harness())
		{
			NewGame(game, "Ada");
			PlayerController player = PlayerController.Instance;
			Assert.Equal("MountainPath_Intro", GameController.Instance.CurrentSceneName);
			Assert.True(GameController.Instance.IsStoryMode);
			Assert.Equal(0, SaveGameManager.Instance.SaveGameSlot);
			Assert.Equal("Ada", player.PlayerName);
			Assert.Equal(100, player.Gold);
			foreach (GameObject item in player.Inventory.StartingItems.Distinct())
				Assert.Equal(player.Inventory.StartingItems.Count(i => i == item), player.Inventory.GetItemQuantity(item.GetComponent<BaseItem>()));
			List<int> hatched = ProgressManager.Instance.MonsterDatabase.Where(m => m.Hatched).Select(m => m.MonsterId).ToList();
			Assert.Equal(GameController.Instance.MonsterJournalList.Take(4).Select(m => m.GetComponent<Monster>().ID), hatched);
			Assert.Empty(player.Monsters.Active);
			Assert.False(player.gameObject.activeSelf);
			Assert.Contains("choose the spirit that will walk beside you", game.Screen());

			// The second familiar's element is hidden again on the first, which has none but Neutral.
			KeepersIntro intro = UnityEngine.Object.FindObjectsOfType<KeepersIntro>()[0];
			game.Run("press Right\nwait 0.2\npress Left\nwait 0.2");
			Assert.False(intro.ElementNames[0].gameObject.activeSelf);

			// The second familiar, confirmed; the keepers come and greet, leave, and the naming starts.
			game.Run("press Right\npress Confirm\nwait 0.5");
			Assert.Contains("Choose Spirit Fae as your Familiar?", game.Screen());
			game.Run("press Confirm\nwait 6\npress Confirm\nwait 2\npress Confirm\nwait 2\npress Confirm\nwait 2\npress Confirm\nwait 2");
			Assert.Contains("Welcome, Ada. The keepers have waited for you.", game.Screen());
			Monster fae = player.Monsters.Familiar;
			Assert.Equal("Spirit Fae", fae.Name);
			Assert.Equal(new[] { fae }, player.Monsters.Active);
			Assert.True(player.gameObject.activeSelf);
			Assert.True(Flag("FamiliarChoiceCompleted"));
			Assert.False(Flag("FinishedIntro"));
			game.Run("wait 34");
			Assert.True(UIController.Instance.NameMenu.MenuList.IsOpen);
			Assert.Equal(GameStateManager.GameStates.Cinematic, GameStateManager.Instance.State.CurrentState.ID);

			// Backspace the familiar's own name and type another.
			game.Run("press Cancel 10\n" + Type("Io") + "wait 1");
			Assert.Equal("Io", fae.Name);
			Assert.Equal("Io", player.Follower.GetComponent<NPC>().NameOverride);
			Assert.True(Flag("FinishedIntro"));
			Assert.Equal(GameStateManager.GameStates.Exploring, GameStateManager.Instance.State.CurrentState.ID);
			Assert.Same(fae, player.Follower.Monster);

			// The hero walks on and the familiar follows.
			float start = player.Follower.transform.position.x;
			game.Run("down Right\nwait 0.5");
			Assert.Equal(PlayerFollower.FollowerState.Following, player.Follower.State);
			game.Run("up Right\nwait 1");
			Assert.True(player.Follower.transform.position.x > start + 32f);
			Assert.False(File.Exists(SaveGameManager.Instance.GetSavegamePath("Savegame1.dat")));
		}
	}

	[Fact]
	public void TheGameSavesToItsSlotOnEachMapChangeAndOnQuit()
	{
		using (Harness game = new Harness())
		{
			NewGame(game, "Ada", slot: 1);
			ChooseAndSkip(game);
			string path = SaveGameManager.Instance.GetSavegamePath("Savegame2.dat");
			Assert.StartsWith(Path.Combine(game.Home, "Documents"), path);
			Assert.False(File.Exists(path));

			// Along the path (a transition), into the hut and out (a door), back to the stronghold (a teleport), quit.
			game.Run("hold Right 7.4\nwait 0.3");
			Assert.Equal("MountainPath_Center1", ReadSave(1).CurrentSceneName);
			game.Run("press Interact\nwait 1.5");
			Assert.Equal("MountainPath_Hut", ReadSave(1).CurrentSceneName);
			game.Run("press Interact\nwait 1.5");
			Assert.Equal("MountainPath_Center1", ReadSave(1).CurrentSceneName);
			PlayerController.Instance.Inventory.AddItem(Assets.CrystalShard.GetComponent<BaseItem>());
			game.Run("press Menu\nwait 0.5\npress Confirm\nwait 0.5\npress Down\npress Confirm\nwait 0.5\npress Confirm\nwait 1.5");
			Assert.Equal("KeeperStronghold_Smith", GameController.Instance.CurrentSceneName);
			SaveGameData teleported = ReadSave(1);
			Assert.Equal("KeeperStronghold_Smith", teleported.CurrentSceneName);
			Assert.Equal("Ada", teleported.PlayerName);
			Assert.Equal(0, PlayerController.Instance.Inventory.GetItemQuantity(Assets.CrystalShard.GetComponent<BaseItem>()));

			game.Run("hold Right 0.5\nwait 0.5");
			Vector3 place = PlayerController.Instance.transform.position;
			PlayerController.Instance.Gold = 321;
			game.Run("press Menu\nwait 0.5\npress Up\npress Confirm\nwait 1");
			SaveGameData quit = ReadSave(1);
			Assert.Equal(321, quit.Gold);
			Assert.Equal(place.x, quit.Position.x);
			Assert.False(File.Exists(SaveGameManager.Instance.GetSavegamePath("Savegame1.dat")));
		}
	}

	[Fact]
	public void ContinueOpensOnTheSaveAndNewGameAsksBeforeOverwritingIt()
	{
		using (Harness game = new Harness())
		{
			NewGame(game, "Ada", slot: 2);
			ChooseAndSkip(game);
			game.Run("hold Right 6\nwait 0.5\npress Menu\nwait 0.5\npress Up\npress Confirm\nwait 4");
			Assert.Equal("Ada", ReadSave(2).PlayerName);

			// The only save is in the third slot: the browser opens on it.
			SaveGameMenu browser = UnityEngine.Object.FindObjectsOfType<MainMenu>()[0].SaveGameMenu;
			game.Run("press Confirm\nwait 0.5");
			Assert.Equal("Ada", browser.MenuList.CurrentSelected.GetComponent<SaveGameSlot>().SaveData.PlayerName);
			game.Run("press Cancel\nwait 0.5");

			// A new game there asks first; declined, the browser stays; accepted, the name menu opens.
			game.Run("press Up\npress Confirm\nwait 0.5\npress Down 2\npress Confirm\nwait 0.5");
			Assert.Contains("Delete existing progress?", game.Screen());
			Assert.True(browser.MenuList.IsLocked);
			game.Run("press Cancel\nwait 0.5");
			Assert.False(browser.MenuList.IsLocked);
			Assert.False(UIController.Instance.NameMenu.MenuList.IsOpen);
			game.Run("press Confirm\nwait 0.5\npress Confirm\nwait 0.5");
			Assert.True(UIController.Instance.NameMenu.MenuList.IsOpen);

			// The old save stays until the new game's first map change.
			game.Run(Type("Bo") + "wait 1.5\nwait 7.5");
			Assert.Equal("Bo", PlayerController.Instance.PlayerName, ignoreCase: true);
			Assert.Equal("Ada", ReadSave(2).PlayerName);
			ChooseAndSkip(game);
			game.Run("hold Right 6\nwait 0.5");
			Assert.Equal(PlayerController.Instance.PlayerName, ReadSave(2).PlayerName);
		}
	}

	// Everything a save keeps, as text: map and place, hero, inventory, party, journal, encounters, map progress, flags.
	static string Snapshot()
	{
		PlayerController player = PlayerController.Instance;
		InventoryManager bag = player.Inventory;
		ProgressManager progress = ProgressManager.Instance;
		StringBuilder s = new StringBuilder();
		s.AppendLine(GameController.Instance.CurrentSceneName + " " + player.transform.position + " " + player.Direction);
		s.AppendLine(player.PlayerName + " " + player.Gold + "G spawn " + player.CurrentSpawnLevel + "/" + player.CurrentSpawnExp);
		foreach (List<InventoryItem> list in new[] { bag.CombatConsumables, bag.Consumables, bag.Equipment, bag.Keys, bag.Uniques, bag.Eggs, bag.CraftMaterials, bag.Catalysts })
			s.AppendLine(Join(list, i => i.Item.GetName() + " x" + i.Quantity + "/" + i.Variation));
		foreach (Monster m in player.Monsters.Active.Concat(new Monster[] { null }).Concat(player.Monsters.Inactive))
			s.AppendLine(m == null ? "reserve:" : Describe(m));
		s.AppendLine("familiar " + player.Monsters.Familiar.Name + " follower " + player.Follower.Monster.Name + " " + player.Follower.GetComponent<NPC>().NameOverride);
		foreach (MinimapEntry entry in player.Minimap.Entries)
			s.AppendLine(entry.MapData.SceneName + " level " + entry.EncounterLevel + " explored " + Join(entry.Explored, e => e ? "1" : "0")
				+ " opened " + Join(Enumerable.Range(0, 10).Where(entry.IsInteractableActivated), id => id.ToString()));
		s.AppendLine("journal " + Join(progress.MonsterDatabase, d => d.MonsterId + (d.Hatched ? "h" : "") + "[" + Join(d.ReceivedItems, i => i.GetName()) + "]"));
		s.AppendLine("champions " + Join(progress.ChampionScores, c => c.ChampionId + ":" + c.Score));
		s.AppendLine("army " + Join(progress.MonsterArmy, a => a.MonsterId + ":" + a.Level + ":" + a.Experience + ":" + a.Shift) + " claimed " + progress.MonsterArmyRewardsClaimed);
		s.AppendLine("encounters " + Join(progress.RecentEncounters, e => e.MapName + e.EncounterId + ":" + e.Monster1Shift + e.Monster2Shift + e.Monster3Shift)
			+ " solved " + progress.ContainsSolvedEncounter("MountainPath_Hut", 4));
		foreach (string flag in new[] { "StartFamiliarChoice", "FamiliarChoiceCompleted", "IntroPlayed", "FamiliarNamed", "SecondIntroSkipped", "FinishedIntro", "MetTheShepherd", "TriggerOnce491" })
			s.Append(flag + "=" + progress.GetBool(flag) + " ");
		s.AppendLine("talks=" + progress.GetInt("ShepherdTalks") + " platform=" + progress.GetInt("BlueCavePlatform2"));
		return s.ToString();
	}

	static string Describe(Monster m)
	{
		SkillManager skills = m.SkillManager;
		IEnumerable<Equipment> gear = Enumerable.Range(0, 6).Select(i => m.Equipment.GetEquipment((EquipmentManager.EquipmentSlot)i));
		return m.ID + " " + m.Name + (m.CustomName ? "*" : "") + " L" + m.Level + " xp" + m.CurrentExp + " " + m.Shift + " sp" + skills.SkillPoints
			+ " potion " + skills.UsedSkillPotion + " actions " + Join(skills.Actions, a => a.name) + " parents " + Join(skills.ParentActions, a => a.name)
			+ " passives " + Join(skills.Passives.OrderBy(p => p.ID), p => p.name) + " gear " + Join(gear, e => e == null ? "-" : e.GetName())
			+ " meals " + Join(m.RecentMeals, f => f.GetName());
	}

	static string Join<T>(IEnumerable<T> items, Func<T, string> text)
	{
		return string.Join("/", items.Select(text));
	}

	[Fact]
	public void ASaveMadeOnArrivalThroughAWestEdgeContinuesInPlaceAndTheHeroTurnsStraightBack()
	{
		string home;
		using (Harness game = new Harness())
		{
			NewGame(game, "Ada");
			ChooseAndSkip(game);
			game.Run("hold Right 5.3\nwait 0.5");
			Assert.Equal("MountainPath_Center1", GameController.Instance.CurrentSceneName);
			home = game.Home;
		}
		using (Harness game = new Harness(home: home))
		{
			game.ToMainMenu();
			game.Run("press Confirm\nwait 0.5\npress Confirm\nwait 3");
			Assert.Equal("MountainPath_Center1", GameController.Instance.CurrentSceneName);
			Assert.Equal(16f, PlayerController.Instance.transform.position.x);
			game.Run("hold Left 0.5\nwait 0.5");
			Assert.Equal("MountainPath_Intro", GameController.Instance.CurrentSceneName);
		}
	}

	[Fact]
	public void ContinueListsTheSaveAndLoadsTheSameGameBack()
	{
		using (Harness game = new Harness())
		{
			NewGame(game, "Ada");
			ChooseAndSkip(game);
			game.Run("hold Right 7.4\nwait 0.3\npress Interact\nwait 1.5");
			Assert.Equal("MountainPath_Hut", GameController.Instance.CurrentSceneName);

			// A party of seven of every sort: levels, experience, a shift each way, a new name, learned skills (an upgrade, a passive),
			// gear, a meal; more gold and items, a champion beaten, a chest opened, a story flag and a count.
			PlayerController player = PlayerController.Instance;
			MonsterManager monsters = player.Monsters;
			Monster ember = monsters.AddMonsterByPrefab(Assets.Emberling, EShift.Light);
			foreach (GameObject prefab in new[] { Assets.Blob, Assets.Koi, Assets.Galecat, Assets.Pebblet })
				monsters.AddMonsterByPrefab(prefab);
			Monster ninki = monsters.AddMonsterByPrefab(Assets.Ninki, EShift.Dark);
			Assert.Same(ninki, monsters.Inactive[0]);
			ember.SetLevel(12);
			ember.CurrentExp = 40;
			ember.Name = "Sparky";
			ember.CustomName = true;
			SkillTree tree = ember.SkillManager.SkillTrees[0];
			ember.SkillManager.LearnSkill(tree.GetSkillsByTier(1).First(e => !(e.Skill is PassiveSkill)));
			ember.SkillManager.LearnSkill(tree.GetSkillsByTier(1).First(e => e.Skill is PassiveSkill));
			ember.SkillManager.LearnSkill(tree.GetSkillsByTier(2).First(e => !(e.Skill is PassiveSkill)));
			ember.Equipment.Equip(Assets.WoodenSword.GetComponent<Equipment>(), EquipmentManager.EquipmentSlot.Weapon);
			ember.Equipment.Equip(Assets.IronRing.GetComponent<Equipment>(), EquipmentManager.EquipmentSlot.Accessorie1);
			ember.RecentMeals.Add(Assets.Meat.GetComponent<Food>());
			ninki.SetLevel(7);
			player.Gold = 1234;
			player.Inventory.AddItem(Assets.IronOre.GetComponent<BaseItem>(), 3);
			player.Inventory.AddItem(Assets.OakStaff.GetComponent<BaseItem>());
			player.Inventory.RemoveItem(Assets.Potion.GetComponent<BaseItem>());
			ProgressManager.Instance.ChampionKilled(Assets.Minitaur.GetComponent<Monster>(), 3);
			ProgressManager.Instance.SetBool("MetTheShepherd");
			ProgressManager.Instance.SetInt("ShepherdTalks", 2);
			player.Minimap.CurrentEntry.ActivateInteractable(7);
			ProgressManager.Instance.ReceiveItemFromMonster(ember, Assets.Apple.GetComponent<BaseItem>());
			ProgressManager.Instance.MonsterArmy.Add(new MonsterArmyEntry { MonsterId = ninki.ID, Level = 3, Experience = 5, Shift = (int)EShift.Dark });
			ProgressManager.Instance.MonsterArmyRewardsClaimed = 1;
			ProgressManager.Instance.AddRecentEncounter("MountainPath_Center1", 2, EShift.Light, EShift.Normal, EShift.Dark);
			ProgressManager.Instance.AddSolvedEncounter("MountainPath_Hut", 4);
			Assert.Contains(Assets.Fireball.GetComponent<BaseAction>(), ember.SkillManager.ParentActions);

			game.Run("hold Right 0.4\nwait 0.5");
			string saved = Snapshot();
			game.Run("press Menu\nwait 0.5\npress Up\npress Confirm\nwait 1\nwait 3");
			Assert.Equal(GameStateManager.GameStates.MainMenu, GameStateManager.Instance.State.CurrentState.ID);
			Assert.Empty(monsters.Active);

			// The browser shows the hero and the levels of the six active monsters; the load puts everything back.
			game.Screen();
			game.Run("press Confirm\nwait 0.5");
			string[] browser = game.Screen().Split('\n');
			Assert.Contains("Load Game", browser);
			Assert.Contains("Ada", browser);
			Assert.Equal(new[] { "Lvl 1", "Lvl 12", "Lvl 1", "Lvl 1", "Lvl 1", "Lvl 1" }.OrderBy(l => l), browser.Where(l => l.StartsWith("Lvl")).OrderBy(l => l));
			game.Run("press Confirm\nwait 3");
			Assert.Equal(GameStateManager.GameStates.Exploring, GameStateManager.Instance.State.CurrentState.ID);
			Assert.Equal(saved, Snapshot());
			Assert.Equal("Sparky", monsters.Active.First(m => m.CustomName).Name);
		}
	}
}
