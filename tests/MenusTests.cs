using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The pause menu and its screens, played from the game's own test start (MainScene: the test party at level 10, 2500 gold, the
// journal on) in the stronghold.
public class MenusTests
{
	static Harness TestStart()
	{
		Harness game = new Harness(firstScene: "MainScene");
		game.Run("wait 1.5");
		return game;
	}

	static IngameMenuController Menu { get { return UIController.Instance.IngameMenu; } }

	static MonsterManager Party { get { return PlayerController.Instance.Monsters; } }

	static GameStateManager.GameStates State { get { return GameStateManager.Instance.State.CurrentState.ID; } }

	[Fact]
	public void PauseMenuOpensOverTheMapEachEntryOpensItsScreenAndCancelGoesBackToExploring()
	{
		using (Harness game = TestStart())
		{
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
			game.Run("press Menu\nwait 0.5");
			Assert.Equal(GameStateManager.GameStates.IngameMenu, State);
			string screen = game.Screen();
			foreach (string entry in new[] { "Inventory", "Equipment", "Skills", "Party", "Monster Journal", "Map", "Options", "Quit", "2500G", "Galecat" })
				Assert.Contains(entry, screen);

			game.Run("press Confirm\nwait 0.5");
			Assert.True(Menu.Inventory.MenuList.IsSelecting);
			Assert.Contains("Potion", game.Screen());
			game.Run("press Cancel\nwait 0.3");
			Assert.False(Menu.BaseMenu.MenuList.IsLocked);

			// Equipment and Skills pick a monster from the party first.
			game.Run("press Down\npress Confirm\nwait 0.3\npress Confirm\nwait 0.5");
			Assert.Equal(Party.Active[0], Menu.Equipment.CurrentMonster);
			Assert.True(Menu.Equipment.MenuList.IsSelecting);
			game.Run("press Cancel\nwait 0.3\npress Cancel\nwait 0.3");
			Assert.False(Menu.BaseMenu.MenuList.IsLocked);

			game.Screen();
			game.Run("press Down\npress Confirm\nwait 0.3\npress Confirm\nwait 0.5");
			Assert.Contains("Skillpoints 9", game.Screen());
			game.Run("press Cancel\nwait 0.3\npress Cancel\nwait 0.3");
			Assert.False(Menu.BaseMenu.MenuList.IsLocked);

			game.Run("press Down\npress Confirm\nwait 0.3");
			Assert.True(Menu.Summary.MenuList.IsSelecting);
			game.Run("press Cancel\nwait 0.3");
			Assert.False(Menu.Summary.MenuList.IsSelecting);

			game.Run("press Down\npress Confirm\nwait 0.5");
			Assert.True(Menu.MonsterJournal.MenuList.IsSelecting);
			game.Run("press Cancel\nwait 0.3");

			game.Run("press Down\npress Confirm\nwait 0.5");
			Assert.True(Menu.Map.IsOpen);
			game.Run("press Cancel\nwait 0.3");
			Assert.False(Menu.Map.IsOpen);

			game.Run("press Down\npress Confirm\nwait 0.5");
			Assert.True(UIController.Instance.OptionsMenu.CategoryMenu.IsOpen);
			game.Run("press Cancel\nwait 0.5");
			Assert.False(Menu.BaseMenu.MenuList.IsLocked);

			game.Run("press Cancel\nwait 0.5");
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
			Assert.False(Menu.BaseMenu.MenuList.IsSelecting);
		}
	}

	[Fact]
	public void QuitSavesAndReturnsToTheTitle()
	{
		using (Harness game = TestStart())
		{
			// A story game saves (the test start alone does not).
			GameController.Instance.IsStoryMode = true;
			string save = GameController.Instance.SaveGameManager.GetSavegamePath("Savegame" + (GameController.Instance.SaveGameManager.SaveGameSlot + 1) + ".dat");
			Assert.False(File.Exists(save));
			game.Run("press Menu\nwait 0.5\npress Up\npress Confirm\nwait 1.5");
			Assert.True(File.Exists(save));
			Assert.DoesNotContain("exception", game.Screen());
			Assert.Single(Object.FindObjectsOfType<MainMenu>());
			game.Run("wait 2.5\npress Confirm\nwait 0.5");
			Assert.Contains("New Game", game.Screen());
			Assert.False(Object.FindObjectsOfType<MainMenu>()[0].ButtonContinue.IsDisabled);
			Assert.Equal(GameStateManager.GameStates.MainMenu, State);
		}
	}

	[Fact]
	public void InventoryUsesAConsumableThroughTheMonsterSelectorHatchesANamedEggAndOpensALootBox()
	{
		using (Harness game = TestStart())
		{
			InventoryManager inventory = PlayerController.Instance.Inventory;
			Monster galecat = Party.Active[0];
			int health = galecat.CurrentStats.health;
			game.Run("press Menu\nwait 0.5\npress Confirm\nwait 0.5");
			string screen = game.Screen();
			Assert.True(screen.IndexOf("Apple") < screen.IndexOf("Smoke Bomb"));

			// The apple (the first entry) goes to a monster picked in the selector.
			game.Run("press Confirm\nwait 0.5");
			Assert.True(Menu.MonsterSelector.MenuList.IsSelecting);
			Assert.Contains("Use Apple on", game.Screen());
			game.Run("press Confirm\nwait 0.5");
			Assert.Equal(health + 30, galecat.CurrentStats.health);
			Assert.Equal(0, inventory.GetItemQuantity(Assets.Apple.GetComponent<BaseItem>()));
			Assert.True(Menu.Inventory.MenuList.IsSelecting && !Menu.Inventory.MenuList.IsLocked);

			// A weapon's tooltip shows its attack and magic (the staff's 0 and 6, up from the first entry); a non-weapon's shows none.
			inventory.AddItem(Assets.OakStaff.GetComponent<BaseItem>());
			game.Run("press Cancel\nwait 0.3\npress Confirm\nwait 0.5\npress Up\nwait 0.3");
			string[] lines = game.Screen().Split('\n');
			Assert.Contains("Oak Staff", lines);
			Assert.Contains("0", lines);
			Assert.Contains("6", lines);

			// An egg (listed first) hatches; the player shortens the offered name by one letter and confirms it.
			game.Run("press Cancel\nwait 0.3\npress Cancel\nwait 0.3");
			inventory.AddItem(Assets.EggOf[Assets.Blob].GetComponent<BaseItem>());
			inventory.AddItem(Assets.LootBox.GetComponent<BaseItem>());
			int monsters = Party.Active.Count + Party.Inactive.Count;
			game.Run("press Menu\nwait 0.5\npress Confirm\nwait 0.5");
			lines = game.Screen().Split('\n');
			Assert.Contains("Consumed to hatch a Blob", lines);
			Assert.DoesNotContain("0", lines);
			Assert.DoesNotContain("6", lines);
			game.Run("press Confirm\nwait 0.5");
			Assert.Contains("Hatch Blob Egg?", game.Screen());
			game.Run("press Confirm\nwait 5\npress Confirm\nwait 0.5");
			Assert.True(UIController.Instance.NameMenu.MenuList.IsSelecting);
			game.Run("press Cancel\npress Confirm\nwait 0.5\npress Confirm\nwait 0.5");
			Assert.Equal(monsters + 1, Party.Active.Count + Party.Inactive.Count);
			Assert.Equal("Blo", Party.RecentlyAddedMonster.GetName());
			Assert.Empty(inventory.Eggs);

			// The loot box (the newest, listed first among the consumables) gives one of its items in its place.
			game.Screen();
			System.Func<int> count = () => new[] { inventory.Consumables, inventory.CombatConsumables, inventory.Equipment, inventory.CraftMaterials }.Sum(list => list.Sum(i => i.Quantity));
			int items = count();
			game.Run("press Confirm\nwait 0.5\npress Confirm\nwait 0.5");
			Assert.Contains("Obtained", game.Screen());
			game.Run("press Confirm\nwait 0.5");
			Assert.Equal(0, inventory.GetItemQuantity(Assets.LootBox.GetComponent<BaseItem>()));
			Assert.Equal(items, count());
			Assert.False(Menu.Inventory.MenuList.IsLocked);
		}
	}

	[Fact]
	public void EquipmentShowsTheSlotsPreviewsEachCandidateEquipsAndUnequips()
	{
		using (Harness game = TestStart())
		{
			InventoryManager inventory = PlayerController.Instance.Inventory;
			inventory.AddItem(Assets.OakStaff.GetComponent<BaseItem>());
			inventory.AddItem(Assets.IronRing.GetComponent<BaseItem>());
			Monster galecat = Party.Active[0];
			Equipment sword = galecat.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon);
			int attack = galecat.CurrentStats.attack, magic = galecat.CurrentStats.magic, defense = galecat.CurrentStats.defense;
			game.Run("press Menu\nwait 0.5\npress Down\npress Confirm\nwait 0.3\npress Confirm\nwait 0.5");
			Assert.Contains("Wooden Sword", game.Screen());

			// The weapon slot offers the staff (not the ring), previewing its change; confirming swaps it for the sword.
			game.Run("press Confirm\nwait 0.5");
			Assert.Equal(1, Menu.Equipment.InventoryEquipment.DisplayableItemCount);
			string preview = game.Screen();
			Assert.Contains("Oak Staff", preview);
			Assert.Contains("-6", preview);
			Assert.Contains("+6", preview);
			game.Run("press Confirm\nwait 0.3");
			Assert.Equal("Oak Staff", galecat.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon).GetName());
			Assert.Equal(attack - 6, galecat.CurrentStats.attack);
			Assert.Equal(magic + 6, galecat.CurrentStats.magic);
			Assert.Equal(1, inventory.GetItemQuantity(sword));

			// An accessory slot offers the ring only.
			game.Run("press Down\npress Confirm\nwait 0.5");
			Assert.Equal(1, Menu.Equipment.InventoryEquipment.DisplayableItemCount);
			game.Run("press Confirm\nwait 0.3");
			Assert.Equal("Iron Ring", galecat.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie1).GetName());
			Assert.Equal(defense + 4, galecat.CurrentStats.defense);

			// Interact takes the hovered item off again.
			game.Run("press Interact\nwait 0.3");
			Assert.Null(galecat.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie1));
			Assert.Equal(defense, galecat.CurrentStats.defense);
			Assert.Equal(1, inventory.GetItemQuantity(Assets.IronRing.GetComponent<BaseItem>()));
		}
	}

	[Fact]
	public void PartySwapsActiveAndReserveAndTheMonsterKeysPickTheFollower()
	{
		using (Harness game = TestStart())
		{
			Monster first = Party.Active[0], reserve = Party.Inactive[0];
			// Party, then the first summary, then down through the second row to the first reserve button.
			game.Run("press Menu\nwait 0.5\npress Down 3\npress Confirm\nwait 0.3\npress Confirm\npress Down 2");
			// The cursor line names the monster a reserve button shows (it has no text).
			Session.ShowCursor();
			Assert.Contains("> " + reserve.GetName() + "\n", game.Screen());
			game.Run("press Confirm\nwait 0.3");
			Assert.Equal(reserve, Party.Active[0]);
			Assert.Equal(first, Party.Inactive[0]);
			game.Run("press Cancel\nwait 0.3\npress Cancel\nwait 0.5");
			Assert.Equal(GameStateManager.GameStates.Exploring, State);

			// While exploring, a monster key opens the selector of the party; the pick becomes the follower.
			game.Run("press RightMonster\nwait 0.5");
			Assert.Contains("Select Follower", game.Screen());
			game.Run("press Down\npress Confirm\nwait 1.5");
			Assert.Equal(Party.Active[1], PlayerController.Instance.Follower.Monster);
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}

	[Fact]
	public void AShiftStoneShiftsAMonsterAndTheTreeOfEvolutionEvolvesOneKeepingLevelEquipmentAndName()
	{
		using (Harness game = TestStart())
		{
			InventoryManager inventory = PlayerController.Instance.Inventory;
			inventory.AddItem(Assets.ShiftStone.GetComponent<BaseItem>());
			Monster galecat = Party.Active[0];
			// The stone (after the apple: food comes first) on the first monster; the shift menu offers light (first) and dark.
			game.Run("press Menu\nwait 0.5\npress Confirm\nwait 0.5\npress Down\npress Confirm\nwait 0.5\npress Confirm\nwait 0.5");
			Assert.Contains("Select Shift", game.Screen());
			game.Run("press Confirm\nwait 0.5\npress Confirm\nwait 7\npress Confirm\nwait 0.5");
			Assert.Equal(EShift.Light, galecat.Shift);
			Assert.Equal(0, inventory.GetItemQuantity(Assets.ShiftStone.GetComponent<BaseItem>()));
			game.Run("press Cancel\nwait 0.3\npress Cancel\nwait 0.5");

			// Ninki, renamed, with its weapon, evolves with the catalyst at the tree west of the start.
			inventory.AddItem(Assets.ShadowCatalyst.GetComponent<BaseItem>());
			Monster ninki = Party.Active.Find(m => m.Name == "Ninki");
			int slot = Party.Active.IndexOf(ninki);
			ninki.NameMonster("Nibbles");
			Equipment weapon = ninki.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon);
			game.Run("hold Left 0.3\nwait 0.3\npress Interact\nwait 0.5\npress Confirm\nwait 0.5");
			Assert.Contains("Shadow Catalyst", game.Screen());
			game.Run("press Confirm\nwait 0.5");
			Assert.Contains("Select Monster to evolve", game.Screen());
			game.Run("press Down " + slot + "\npress Confirm\nwait 0.5\npress Confirm\nwait 6\npress Confirm\nwait 0.5");
			Monster evolved = Party.Active[slot];
			Assert.Equal(Assets.NinkiNanka.GetComponent<Monster>().ID, evolved.ID);
			Assert.Equal("Nibbles", evolved.GetName());
			Assert.Equal(10, evolved.Level);
			Assert.Equal(weapon, evolved.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon));
			Assert.True(ninki == null);
			Assert.Empty(inventory.Catalysts);
			Assert.Equal(GameStateManager.GameStates.Exploring, State);
		}
	}

	[Fact]
	public void TheMapMenuShowsTheExploredCellsAndTheJournalOpensOnceItsFlagIsSet()
	{
		using (Harness game = TestStart())
		{
			ProgressManager.Instance.SetBool("enableMonsterJournal", false);
			game.Run("press Menu\nwait 0.5");
			Assert.True(Menu.BaseMenu.MenuItemMonsterJournal.IsDisabled);
			game.Run("press Down 4\npress Confirm\nwait 0.5");
			Assert.False(Menu.MonsterJournal.gameObject.activeSelf);

			// The map: one tile view per explored cell.
			int explored = 0;
			foreach (MinimapEntry entry in PlayerController.Instance.Minimap.Entries)
				for (int x = 0; x < entry.MapData.Size.x; x++)
					for (int y = 0; y < entry.MapData.Size.y; y++)
						if (entry.IsExplored(x, y))
							explored++;
			Assert.True(explored > 0);
			game.Run("press Down\npress Confirm\nwait 0.5");
			Assert.True(Menu.Map.IsOpen);
			Assert.Contains("Keeper", game.Screen());
			Assert.Equal(explored, Menu.Map.TileRoot.GetComponentsInChildren<MinimapTileView>().Length);
			game.Run("press Cancel\nwait 0.3\npress Cancel\nwait 0.5");

			// Once the flag is set the journal lists every journal monster: the met ones by name, hatched or only encountered.
			ProgressManager.Instance.SetBool("enableMonsterJournal", true);
			ProgressManager.Instance.MonsterDatabase.Clear();
			ProgressManager.Instance.EncounteredMonster(Assets.WolfFamiliar.GetComponent<Monster>());
			ProgressManager.Instance.HatchMonster(Assets.FaeFamiliar.GetComponent<Monster>());
			game.Run("press Menu\nwait 0.5\npress Down 4\npress Confirm\nwait 0.5");
			Assert.True(Menu.MonsterJournal.MenuList.IsSelecting);
			string journal = game.Screen();
			Assert.Contains("Met: 2/11   Hatched: 1/11", journal);
			Assert.Contains("Spirit Wolf\nEncountered", journal);
			game.Run("press Right\nwait 0.2");
			Assert.Contains("Spirit Fae\nHatched", game.Screen());
			game.Run("press Right\nwait 0.2");
			Assert.Contains("???\nNot encountered yet", game.Screen());
		}
	}

	// Learned in the test arena (the same test party), whose wild pack west of the start gives the fight to see the skill in.
	[Fact]
	public void SkillsLearnWithASkillPointWherePrerequisitesAndLevelAllowTheRefusalsSayWhyAndTheNewSkillShowsInCombat()
	{
		using (Harness game = new Harness(firstScene: Scenes.Arena))
		{
			game.Run("wait 1.5");
			Monster galecat = Party.Active[0];
			game.Run("press Menu\nwait 0.5\npress Down 2\npress Confirm\nwait 0.3\npress Confirm\nwait 0.5");
			Assert.Contains("Skillpoints 9", game.Screen());

			// The first tree's base skill is learned already; its fourth tier needs level 20.
			game.Run("press Confirm\nwait 0.3");
			Assert.Contains("Already learned", game.Screen());
			game.Run("press Confirm\nwait 0.3\npress Down 3\npress Confirm\nwait 0.3");
			Assert.Contains("Requires Level 20", game.Screen());

			// Over to the second tree and up to its second tier: its first skill is not learned yet.
			game.Run("press Confirm\nwait 0.3\npress Right\npress Up 2\npress Confirm\nwait 0.3");
			Assert.Contains("Didn't learn prerequisite skill", game.Screen());
			game.Run("press Confirm\nwait 0.3\npress Up\npress Confirm\nwait 0.3");
			Assert.Contains("Learn Gust?", game.Screen());
			game.Run("press Confirm\nwait 0.3");
			Assert.Contains("Skillpoints 8", game.Screen());
			Assert.Equal(8, galecat.SkillManager.SkillPoints);
			Assert.Contains(galecat.SkillManager.Actions, a => a.GetComponent<BaseSkill>().GetName() == "Gust");

			// Now the second tier of that tree can be learned.
			game.Run("press Down\npress Confirm\nwait 0.3\npress Confirm\nwait 0.3");
			Assert.Equal(7, galecat.SkillManager.SkillPoints);

			// In the next fight the first monster (the first to act) offers the new skills.
			game.Run("press Cancel\nwait 0.3\npress Cancel\nwait 0.3\npress Cancel\nwait 0.5");
			game.Screen();
			for (int i = 0; i < 100 && !GameStateManager.Instance.IsCombat(); i++)
				game.Run("hold Left 0.1");
			game.Run("wait 1.5\npress Confirm");
			for (int i = 0; i < 1000 && !CombatUIController.Instance.Menu.MenuList.IsSelecting; i++)
				game.Run("wait 0.05");
			Assert.Equal(galecat, CombatController.Instance.CurrentMonster);
			string actions = game.Screen();
			Assert.Contains("Gust", actions);
			Assert.Contains("War Cry", actions);
		}
	}

	// Evolving carries the meals over once each (the evolved form was fed them again and then given them a second time).
	[Fact]
	public void AnEvolvedMonsterKeepsEachMealOnce()
	{
		using (Harness game = TestStart())
		{
			PlayerController.Instance.Inventory.AddItem(Assets.ShadowCatalyst.GetComponent<BaseItem>());
			Monster ninki = Party.Active.Find(m => m.Name == "Ninki");
			int slot = Party.Active.IndexOf(ninki);
			ninki.Feed(Assets.Apple.GetComponent<Food>());
			game.Run("hold Left 0.3\nwait 0.3\npress Interact\nwait 0.5\npress Confirm\nwait 0.5\npress Confirm\nwait 0.5");
			game.Run("press Down " + slot + "\npress Confirm\nwait 0.5\npress Confirm\nwait 6\npress Confirm\nwait 0.5");
			Monster evolved = Party.Active[slot];
			Assert.Equal(Assets.NinkiNanka.GetComponent<Monster>().ID, evolved.ID);
			Assert.Single(evolved.RecentMeals);
			int fed = evolved.CurrentStats.health;
			evolved.RecentMeals.Clear();
			evolved.CalculateCurrentStats();
			Assert.Equal(30, fed - evolved.CurrentStats.health);
		}
	}

	// The selector offers an item only to the monsters it can be used on: a skill potion once per monster, a clear stone to shifted
	// ones (which it returns to normal).
	[Fact]
	public void TheSelectorRefusesMonstersAnItemCannotBeUsedOn()
	{
		using (Harness game = TestStart())
		{
			InventoryManager inventory = PlayerController.Instance.Inventory;
			inventory.AddItem(Assets.SkillPotion.GetComponent<BaseItem>(), 2);
			Monster galecat = Party.Active[0], second = Party.Active[1];
			// The potions come after the apple (food first).
			game.Run("press Menu\nwait 0.5\npress Confirm\nwait 0.5\npress Down\npress Confirm\nwait 0.5\npress Confirm\nwait 0.5");
			Assert.Equal(10, galecat.SkillManager.SkillPoints);
			game.Run("press Confirm\nwait 0.5");
			Assert.True(Menu.MonsterSelector.MenuList.CurrentSelected.IsDisabled);
			game.Run("press Confirm\nwait 0.5");
			Assert.True(Menu.MonsterSelector.MenuList.IsSelecting);
			Assert.Equal(10, galecat.SkillManager.SkillPoints);
			game.Run("press Down\npress Confirm\nwait 0.5");
			Assert.Equal(10, second.SkillManager.SkillPoints);
			Assert.Equal(0, inventory.GetItemQuantity(Assets.SkillPotion.GetComponent<BaseItem>()));

			second.SetShift(EShift.Dark);
			inventory.AddItem(Assets.ClearStone.GetComponent<BaseItem>());
			game.Run("press Cancel\nwait 0.3\npress Confirm\nwait 0.5\npress Down\npress Confirm\nwait 0.5");
			Assert.True(Menu.MonsterSelector.MenuList.CurrentSelected.IsDisabled);
			game.Run("press Down\npress Confirm\nwait 0.5");
			Assert.Equal(EShift.Normal, second.Shift);
			Assert.Equal(0, inventory.GetItemQuantity(Assets.ClearStone.GetComponent<BaseItem>()));
		}
	}

	// Using up the inventory's last item leaves the list open with nothing selected (the tooltip asked for the emptied selection).
	[Fact]
	public void UsingTheLastItemLeavesTheInventoryOpenAndEmpty()
	{
		using (Harness game = TestStart())
		{
			PlayerController.Instance.Inventory.Clear();
			PlayerController.Instance.Inventory.AddItem(Assets.Apple.GetComponent<BaseItem>());
			TextWriter console = System.Console.Error;
			StringWriter errors = new StringWriter();
			System.Console.SetError(errors);
			try
			{
				game.Run("press Menu\nwait 0.5\npress Confirm\nwait 0.5\npress Confirm\nwait 0.5\npress Confirm\nwait 0.5");
			}
			finally
			{
				System.Console.SetError(console);
			}
			Assert.Equal(string.Empty, errors.ToString());
			Assert.Null(Menu.Inventory.MenuList.CurrentSelected);
			game.Run("press Cancel\nwait 0.3");
			Assert.False(Menu.BaseMenu.MenuList.IsLocked);
		}
	}
}
