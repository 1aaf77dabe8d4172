using System.Collections.Generic;
using UnityEngine;

// The NPC services' share of MainScene (the trade, upgrade, monster army, duel and champion menus) and their town: a trader, a
// smith, the army's keeper, the duel master with his challenges, the champions' keeper, the arena master, the renamer and three
// champions to beat. A signpost at the test start leads there, another one back.
public static partial class Scenes
{
	public const string Town = "Test_Town";

	static partial void BuildServices(UIController ui)
	{
		TradeMenu trade = ui.TradeMenu;
		trade.MenuList = Build.List("MenuList", trade.transform, 8);
		// The popup and the champions' menu open through their lists (MenuList.Open shows them), so the lists sit on them.
		TradePopup popup = trade.TradePopup = Build.Add<TradePopup>("TradePopup", trade.transform);
		popup.MenuList = OwnList(popup, 2);
		popup.ConfirmItem = Build.Item("Confirm", popup.transform, "Buy");
		popup.CancelItem = Build.Item("Cancel", popup.transform, "Cancel");
		popup.Arrows = Build.Many<tk2dSprite>(2, "Arrow", popup.transform);

		UpgradeMenu upgrade = ui.UpgradeMenu;
		upgrade.ItemList = Build.List("ItemList", upgrade.transform, 8);
		upgrade.ItemList.MenuItemPrefab = Assets.UpgradeEntry;
		upgrade.MaterialList = Build.List("MaterialList", upgrade.transform);

		MonsterArmyMenu army = ui.MonsterArmy;
		army.MenuList = Build.List("MenuList", army.transform, 3);
		army.DonateEggButton = Build.Item("DonateEgg", army.MenuList.transform, "Donate Egg");
		army.DonateMonsterButton = Build.Item("DonateMonster", army.MenuList.transform, "Donate Monster");
		army.QuitButton = Build.Item("Quit", army.MenuList.transform, "Quit");
		army.MonsterArmyViewPrefab = Assets.ArmyView;
		army.DonateEggMenu = Build.List("DonateEggMenu", army.transform, 8);
		army.DonateMonsterMenu = Build.List("DonateMonsterMenu", army.transform, 8);
		army.DonateMonsterMenu.MenuItemPrefab = Assets.PortraitEntry;
		army.Rewards = new List<RewardData>();
		ArmyReward(army, 40, 1, Assets.Potion);
		ArmyReward(army, 100, 2, Assets.Potion, Assets.IronOre);
		ArmyReward(army, 1000, 1, Assets.LootBox);

		// The rewards popup shows the gold, every item and "Continue" in one column (it selects "Continue" by its index in the
		// first column): a donation gives gold and four items.
		if (ui.PopupController.ItemMenuList == null)
			ui.PopupController.ItemMenuList = Build.List("ItemMenuList", ui.PopupController.transform, 8);

		DuelChallengeMenu duels = ui.DuelChallenge;
		duels.MenuList = Build.List("MenuList", duels.transform);
		duels.MenuList.MenuItemPrefab = Assets.DuelEntry;

		ChampionChallengeMenu champions = ui.ChampionChallenge;
		champions.MenuList = OwnList(champions, 5);
		champions.MenuList.MenuItemPrefab = Assets.ChampionEntry;
	}

	static MenuList OwnList(Component menu, int maxItemsPerList)
	{
		MenuList list = Build.Add<MenuList>(menu);
		list.MenuItemPrefab = Assets.MenuItem;
		list.MaxItemsPerList = maxItemsPerList;
		return list;
	}

	static void ArmyReward(MonsterArmyMenu army, int points, int quantity, params GameObject[] items)
	{
		RewardData reward = new RewardData();
		reward.PointsRequired = points;
		reward.Quantity = quantity;
		reward.Rewards = new List<GameObject>(items);
		army.Rewards.Add(reward);
	}

	static partial void RegisterServiceMaps()
	{
		Maps.Area("Keepers' Tower", 0f, 2f);

		// The signpost at the test start.
		Maps.AddTo("KeeperStronghold_Smith", () =>
		{
			Assets.NextNodeId = 7000;
			Signpost("Signpost", 8, "To the Keepers' Tower?", Town, "TownEntrance");
		});

		// The town: three cells of flat ground, walled at both ends; the services stand on the floor from west to east.
		Maps.Register(Town, "Keepers' Tower", 0, 0, 3, 1, false, () =>
		{
			Assets.NextNodeId = 7100;
			Maps.Start(3, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Ground(89, 2, 1, 18);
			GameObject entrance = Build.Obj("TownEntrance");
			entrance.tag = "TownEntrance";
			entrance.transform.position = Maps.At(3, 2);
			Signpost("Signpost", 1, "Back to the stronghold?", "KeeperStronghold_Smith", "");
			Trader(6);
			Smith(10);
			ArmyKeeper(14);
			DuelMaster(18);
			ChampionKeeper(22);
			ArenaMaster(26);
			Renamer(30);
			Champion("Minitaur", 7901, 46, Assets.Minitaur, Assets.Pebblet);
			Champion("Monk", 7902, 62, Assets.Monk);
			Champion("NinkiNanka", 7903, 78, Assets.NinkiNanka);
		});
	}

	// A keeper standing on the floor at tile x: a name and portrait (NPC) with its art and clips, and a talk box on the interact
	// layer. The service (an Interactable) comes next; one that runs a graph gets a ScriptOwner (ServiceGraph).
	static NPC Keeper(string name, int x)
	{
		NPC npc = Standing(name, x, 1).AddComponent<NPC>();
		npc.Name = name;
		npc.gameObject.AddComponent<tk2dSprite>().SetSprite(Assets.KeeperArt, 0);
		npc.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Assets.KeeperClips.GetComponent<tk2dSpriteAnimation>();
		return npc;
	}

	// An object standing on the floor at tile x, w tiles wide and 2 high, with a trigger box on the interact layer. Made as a plain
	// object of the scene (not a Build part): the fields of its NPC, encounter and services are what is set here, and an empty
	// one means none (NPC.FollowerPrefab, MonsterEncounter.RandomMonsters).
	static GameObject Standing(string name, float x, float w)
	{
		GameObject go = new GameObject(name);
		go.transform.position = Maps.At(x, 2, w, 2);
		go.layer = Maps.InteractLayer;
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w * Maps.Tile, 2 * Maps.Tile);
		box.isTrigger = true;
		return go;
	}

	// Talking to the keeper runs its action.
	static T ServiceGraph<T>(Component keeper) where T : ScriptNode
	{
		ScriptOwner owner = keeper.gameObject.AddComponent<ScriptOwner>();
		return Assets.Link(Assets.Node<InteractTrigger>(owner), Assets.Node<T>(owner));
	}

	static void Signpost(string name, int x, string question, string map, string tag)
	{
		ScriptOwner owner = Maps.Thing<Interactable>(name, x, 2, 1, 2).gameObject.AddComponent<ScriptOwner>();
		ChoiceAction ask = Assets.Link(Assets.Node<InteractTrigger>(owner), Assets.Node<ChoiceAction>(owner));
		ask.Title = question;
		ask.Options = new List<string> { "Yes", "No" };
		TeleportAction go = Assets.Link(ask, Assets.Node<TeleportAction>(owner));
		go.TargetMap = map;
		go.TaggedObject = tag;
	}

	// The trader's goods: the basics for everyone, better goods from the rank of Keeper Novice.
	static void Trader(int x)
	{
		NPC npc = Keeper("Trader", x);
		npc.gameObject.AddComponent<Interactable>();
		ServiceGraph<TradeAction>(npc);
		Goods(npc, EKeeperRank.KeeperAspirant, Assets.Potion, Assets.IronOre, Assets.FaeDust, Assets.WoodenSword, Assets.EggOf[Assets.Blob]);
		Goods(npc, EKeeperRank.KeeperNovice, Assets.LootBox, Assets.ShiftStone);
	}

	static void Goods(NPC trader, EKeeperRank rank, params GameObject[] items)
	{
		TradeInventory goods = trader.gameObject.AddComponent<TradeInventory>();
		goods.RequiredRank = rank;
		goods.TradeItems = new List<GameObject>(items);
	}

	static void Smith(int x)
	{
		NPC npc = Keeper("Smith", x);
		npc.gameObject.AddComponent<Interactable>();
		ServiceGraph<UpgradeAction>(npc);
	}

	static void ArmyKeeper(int x)
	{
		NPC npc = Keeper("Army Keeper", x);
		npc.gameObject.AddComponent<Interactable>();
		ServiceGraph<MonsterArmyAction>(npc);
	}

	// The duel master's challenges, in order, each a keeper's team (six monsters with their base skills: three fight, the others
	// wait); the encounters stand beside him and name him their trainer.
	static void DuelMaster(int x)
	{
		NPC npc = Keeper("Duel Master", x);
		DuelChallengeNPC duel = npc.gameObject.AddComponent<DuelChallengeNPC>();
		// The Duel Circle opens to Keeper Novices (the rank of three champions beaten).
		RankCondition novice = ServiceGraph<RankCondition>(npc);
		novice.RequiredRank = EKeeperRank.KeeperNovice;
		ScriptOwner owner = npc.GetComponent<ScriptOwner>();
		Assets.Link(novice, Assets.Node<DuelChallengeAction>(owner));
		DialogueAction closed = Assets.Link(novice, Assets.Node<DialogueAction>(owner), 1);
		closed.Text = "The Duel Circle is open to Keeper Novices. You are {currentRank}: beat {championsRequired} more champions.";
		duel.Challenges = new List<DuelChallengeNPC.Challenge>();
		duel.Challenges.Add(Challenge(npc, "Beginner's Team", "DuelBeginner", 2, Assets.Potion, 3, Assets.Blob, Assets.Koi, Assets.Blob, Assets.Koi, Assets.Blob, Assets.Koi));
		duel.Challenges.Add(Challenge(npc, "Elemental Team", "DuelElemental", 4, Assets.LootBox, 1, Assets.Emberling, Assets.Galecat, Assets.Pebblet, Assets.Emberling, Assets.Galecat, Assets.Pebblet));
		duel.Challenges.Add(Challenge(npc, "Master's Team", "DuelMaster", 8, Assets.LootBox, 2, Assets.Ninki, Assets.Monk, Assets.Minitaur, Assets.Galecat, Assets.Pebblet, Assets.Emberling));
	}

	static DuelChallengeNPC.Challenge Challenge(NPC trainer, string title, string variable, int level, GameObject reward, int quantity, params GameObject[] team)
	{
		MonsterEncounter encounter = Encounter(title, trainer.transform.position, EEncounterType.KeeperBattle);
		encounter.Trainer = trainer;
		encounter.VariableLevel = false;
		foreach (GameObject monster in team)
		{
			NPCKeeperMonster member = encounter.gameObject.AddComponent<NPCKeeperMonster>();
			member.Level = level;
			member.MonsterPrefab = monster;
			member.Equipment = new List<GameObject>();
			member.Skills = new List<GameObject>(monster.GetComponent<SkillManager>().BaseSkills);
			member.Foods = new List<GameObject>();
		}
		DuelChallengeNPC.Challenge challenge = new DuelChallengeNPC.Challenge();
		challenge.Title = title;
		challenge.VariableName = variable;
		challenge.Encounter = encounter.gameObject;
		challenge.Reward = reward;
		challenge.Quantity = quantity;
		return challenge;
	}

	// An encounter started by call (not by contact): the enemies line up to the right of it, the player's side to the left.
	static MonsterEncounter Encounter(string name, Vector3 position, EEncounterType type)
	{
		MonsterEncounter encounter = new GameObject(name).AddComponent<MonsterEncounter>();
		encounter.transform.position = position;
		encounter.EncounterType = type;
		encounter.AutoStart = false;
		encounter.overrideDirection = 1;
		encounter.PredefinedMonsters = new MonsterEncounter.EncounterConfig();
		encounter.PredefinedMonsters.SetDefaults();
		encounter.PredefinedMonsters.Monster = new GameObject[0];
		return encounter;
	}

	static void ChampionKeeper(int x)
	{
		NPC npc = Keeper("Champions' Keeper", x);
		ChampionChallengeNPC keeper = npc.gameObject.AddComponent<ChampionChallengeNPC>();
		keeper.Encounter = Encounter("ChampionRematch", npc.transform.position, EEncounterType.ChampionChallenge);
	}

	// The arena: its rounds draw three of the journal's monsters past the first four, whose difficulty ratings sum up to 5 to 8
	// (those monsters are rated 2 and 3; with the default 4 to 6 a draw of 2 and 3 would find no third one).
	static void ArenaMaster(int x)
	{
		NPC npc = Keeper("Arena Master", x);
		InfinityArenaNPC arena = npc.gameObject.AddComponent<InfinityArenaNPC>();
		arena.DifficultyRange = new IntRange(5, 8);
		arena.Encounter = Encounter("ArenaRound", npc.transform.position, EEncounterType.InfinityArena);
		arena.Encounter.VariableLevel = false;
		arena.LootBox = Assets.LootBox;
		arena.LowRewards = new List<GameObject> { Assets.Potion, Assets.IronOre };
	}

	static void Renamer(int x)
	{
		NPC npc = Keeper("Renamer", x);
		npc.gameObject.AddComponent<MonsterRenamerNPC>();
	}

	// A champion waiting on the floor at tile x, met by walking into it; at level 1 the test party beats it in a few turns.
	static void Champion(string name, int id, int x, params GameObject[] monsters)
	{
		MonsterEncounter encounter = Standing(name + "Champion", x, 2).AddComponent<MonsterEncounter>();
		encounter.ID = id;
		encounter.EncounterType = EEncounterType.Champion;
		encounter.PredefinedMonsters = new MonsterEncounter.EncounterConfig();
		encounter.PredefinedMonsters.SetDefaults();
		encounter.VariableLevel = false;
		encounter.PredefinedMonsters.level = 1;
		encounter.PredefinedMonsters.Monster = monsters;
	}
}
