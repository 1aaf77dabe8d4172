using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Combat's share of MainScene (the combat UI, the combat controller's prefabs) and its test map.
public static partial class Scenes
{
	public const string Arena = "Test_Arena";

	static partial void RegisterCombatMaps()
	{
		CombatAssets.Create();
		Maps.Area("Test Arena", 0f, 4f);

		// Four cells of flat ground between two walls. The player starts in the middle: a strong pack of wild monsters roams to the
		// left; to the right a keeper waits for a challenge, then a weak pack roams, then a champion guards the far end.
		Maps.Register(Arena, "Test Arena", 0, 0, 4, 1, false, () =>
		{
			Assets.NextNodeId = 8000;
			Maps.Start(58, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Ground(119, 2, 1, 18);
			WildEncounter("StrongPack", 1, 28, 6, Assets.Blob, Assets.Koi, Assets.Pebblet);
			KeeperEncounter();
			WildEncounter("WeakPack", 2, 82, 2, Assets.Emberling, Assets.Koi);
			ChampionEncounter();
		});
	}

	// Wild monsters roam around tile x; touching one starts the fight.
	static void WildEncounter(string name, int id, int x, int level, params GameObject[] monsters)
	{
		MonsterEncounter wild = ArenaThing(name, x, 2, 1, 1, false).AddComponent<MonsterEncounter>();
		wild.ID = id;
		wild.VariableLevel = false;
		wild.EncounterType = EEncounterType.Normal;
		wild.PredefinedMonsters = new MonsterEncounter.EncounterConfig { level = level, weight = 1f, Monster = monsters };
	}

	// A champion waits right of tile 102; stepping into its ground starts the fight.
	static void ChampionEncounter()
	{
		MonsterEncounter champion = ArenaThing("ChampionEncounter", 100, 2, 2, 4, true).AddComponent<MonsterEncounter>();
		champion.ID = 3;
		champion.VariableLevel = false;
		champion.EncounterType = EEncounterType.Champion;
		champion.ContrahentsDistance = 120f;
		champion.PredefinedMonsters = new MonsterEncounter.EncounterConfig { level = 1, weight = 1f, Monster = new[] { Assets.Minitaur } };
	}

	// A keeper with six monsters at tile 64: talking to him starts the battle; his words after it follow the win or the loss.
	static void KeeperEncounter()
	{
		NPC keeper = ArenaThing("Keeper", 64, 2, 1, 2, true).AddComponent<NPC>();
		keeper.Name = "Keeper Rowan";
		keeper.gameObject.AddComponent<tk2dSprite>().SetSprite(Assets.VillagerArt, 0);
		keeper.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Assets.VillagerClips.GetComponent<tk2dSpriteAnimation>();
		keeper.gameObject.AddComponent<Interactable>();
		ScriptOwner owner = keeper.gameObject.AddComponent<ScriptOwner>();

		MonsterEncounter team = ArenaThing("KeeperTeam", 64, 2, 1, 1, false).AddComponent<MonsterEncounter>();
		team.ID = 4;
		team.AutoStart = false;
		team.VariableLevel = false;
		team.EncounterType = EEncounterType.KeeperBattle;
		team.Trainer = keeper;
		KeeperMonster(team, 3, Assets.Galecat, Assets.Slash, Assets.KeenEye);
		KeeperMonster(team, 3, Assets.Pebblet, Assets.RockThrow, Assets.StartShield);
		KeeperMonster(team, 3, Assets.Blob, Assets.ToxicSpit, Assets.Taunt);
		KeeperMonster(team, 8, Assets.Emberling, Assets.Ember, Assets.Relentless);
		KeeperMonster(team, 8, Assets.Ninki, Assets.DoubleStrike, Assets.Strength);
		KeeperMonster(team, 8, Assets.Koi, Assets.WaterJet, Assets.Recuperate);

		DialogueAction challenge = Assets.Link(Assets.Node<InteractTrigger>(owner), Assets.Node<DialogueAction>(owner));
		challenge.Text = "Show me what your monsters can do!";
		StartCombatAction fight = Assets.Link(challenge, Assets.Node<StartCombatAction>(owner));
		fight.MonsterEncounter = team.gameObject;
		Assets.Link(fight, Assets.Node<DialogueAction>(owner), 0).Text = "Train them well and come back.";
		Assets.Link(fight, Assets.Node<DialogueAction>(owner), 1).Text = "Well fought, keeper!";
	}

	// A thing of the arena over a w x h tile area, touchable when solid. Made as a plain object, not through Build: Build.Finish would
	// give an encounter's optional RandomMonsters and an NPC's optional FollowerPrefab blank objects.
	static GameObject ArenaThing(string name, int x, int y, int w, int h, bool touchable)
	{
		GameObject go = new GameObject(name);
		go.transform.position = Maps.At(x, y, w, h);
		if (touchable)
		{
			go.layer = Maps.InteractLayer;
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(w * Maps.Tile, h * Maps.Tile);
			box.isTrigger = true;
		}
		return go;
	}

	static void KeeperMonster(MonsterEncounter team, int level, GameObject monster, params GameObject[] skills)
	{
		NPCKeeperMonster member = team.gameObject.AddComponent<NPCKeeperMonster>();
		member.MonsterPrefab = monster;
		member.Level = level;
		member.Skills = new List<GameObject>(skills);
	}

	static partial void BuildCombatUI(UIController ui)
	{
		CombatController combat = Game.GetComponent<CombatController>();
		CombatAssets.Set(combat, "HealthBarPrefab", CombatAssets.HealthBar);
		CombatAssets.Set(combat, "ChampionHealthBarPrefab", CombatAssets.ChampionHealthBar);
		CombatAssets.Set(combat, "MonsterDistance", 40f);
		// The script that hears of every finished fight (TriggerPostCombatScript), empty unless a part gives it nodes.
		if (Game.GlobalScript == null)
			Game.GlobalScript = Build.Add<ScriptOwner>("GlobalScript");

		CombatUIController cui = ui.CombatUI;
		Transform root = cui.transform;

		// The action menu: default actions in the first column, the monster's skills after them.
		cui.Menu = Build.Add<CombatMenu>("Menu", root);
		Build.Add<tk2dSlicedSprite>(cui.Menu);
		cui.Menu.MenuList = CombatAssets.ActionList("MenuList", cui.Menu.transform);
		CombatAssets.Set(cui.Menu, "monsterPortraits", Build.Many<MonsterPortrait>(3, "Portrait", cui.Menu.transform).ToArray());
		CombatAssets.Set(cui.Menu, "manaBars", Build.Many<ManaBar>(3, "ManaBar", cui.Menu.transform).ToArray());
		cui.LevelSelect = Build.Add<LevelSelectMenu>("LevelSelect", root);
		cui.LevelSelect.MenuList = CombatAssets.ActionList("MenuList", cui.LevelSelect.transform);
		cui.ItemMenu = Build.Add<CombatItemMenu>("ItemMenu", root);
		cui.ItemMenu.MenuList = Build.List("MenuList", cui.ItemMenu.transform);

		cui.TurnTitle = Build.Add<TurnTitle>("TurnTitle", root);

		cui.MonsterInfo = Build.Add<MonsterInfo>("MonsterInfo", root);
		cui.MonsterInfo.Weaknesses = Build.Many<ResistView>(3, "Weakness", cui.MonsterInfo.transform);
		cui.MonsterInfo.Resistances = Build.Many<ResistView>(3, "Resistance", cui.MonsterInfo.transform);
		cui.MonsterInfo.Stats = StatsView(cui.MonsterInfo.transform);

		// A banner that reads "Victory!" while the fighters jump.
		cui.VictoryScreen = Build.Add<VictoryScreen>("VictoryScreen", root);
		Build.Add<tk2dTextMesh>("Title", cui.VictoryScreen.transform).text = "Victory!";

		cui.ResultScreen = Build.Add<ResultScreen>("ResultScreen", root);
		Build.Add<tk2dSprite>(cui.ResultScreen);
		CombatAssets.Set(cui.ResultScreen, "Stars", Build.Many<tk2dSprite>(5, "Star", cui.ResultScreen.transform).ToArray());
		CombatAssets.Caption(cui.ResultScreen, "TextDifficulty", "Enemy difficulty:");
		CombatAssets.Caption(cui.ResultScreen, "TextTurnsCaption", "Turns:");
		CombatAssets.Caption(cui.ResultScreen, "TextHealth", "Health:");
		CombatAssets.Caption(cui.ResultScreen, "TextOverkill", "Overkill:");
		CombatAssets.Caption(cui.ResultScreen, "TextTotal", "Total:");

		cui.ExpScreen = Build.Add<ExpScreen>("ExpScreen", root);
		cui.ExpScreen.ExpSummaries = Build.Many<ExpSummary>(6, "ExpSummary", cui.ExpScreen.transform);
		foreach (ExpSummary summary in cui.ExpScreen.ExpSummaries)
		{
			summary.LevelUpAnimPrefab = CombatAssets.Effect;
			summary.SkillPointAnimPrefab = CombatAssets.Effect;
		}

		cui.PlayerBackupMonsters = CombatAssets.BackupList("PlayerBackupMonsters", root);
		cui.EnemyBackupMonsters = CombatAssets.BackupList("EnemyBackupMonsters", root);

		StartCombatMenu start = cui.StartMenu;
		start.Menu = Build.List("Menu", start.transform);
		start.BtnStart = Build.Item("Start", start.Menu.transform, "Start");
		start.BtnSelectMonster = Build.Item("SelectMonster", start.Menu.transform, "Select Monster");
		start.BtnRetreat = Build.Item("Retreat", start.Menu.transform, "Retreat");
		start.MonsterMenu = Build.List("MonsterMenu", start.transform, 3);
		foreach (MonsterStartCombatSummary summary in start.Monsters)
			CombatAssets.Summary(summary);
		foreach (MonsterStartCombatSummary summary in start.Enemies)
			CombatAssets.Summary(summary);
	}
}

// The prefabs the combat UI instantiates: the health bars (with their special buff icons), the action menu's items, the experience
// screen's flourishes.
public static class CombatAssets
{
	public static GameObject HealthBar;
	public static GameObject ChampionHealthBar;
	public static GameObject Effect;
	public static GameObject ActionItem;

	public static void Create()
	{
		HealthBar = HealthBarPrefab("HealthBar", false);
		ChampionHealthBar = HealthBarPrefab("ChampionHealthBar", true);

		// The level-up and skill-point flourishes of the experience screen: effects that end by themselves.
		Effect = Build.Prefab("Effect", typeof(ParticleSystem), typeof(ParticleAutoDestroyer));
		ParticleSystem.MainModule main = Effect.GetComponent<ParticleSystem>().main;
		main.loop = false;
		main.duration = 0.5f;

		ActionItem = Build.Prefab("ActionItem", typeof(MenuListItem), typeof(CombatMenuItem));
		MenuListItem item = ActionItem.GetComponent<MenuListItem>();
		item.Text = Build.Add<tk2dTextMesh>("Text", ActionItem.transform);
		Build.Add<TextFontAdjuster>(item.Text);
		Build.Finish();
	}

	static GameObject HealthBarPrefab(string name, bool champion)
	{
		GameObject go = Build.Prefab(name, typeof(HealthBar));
		HealthBar bar = go.GetComponent<HealthBar>();
		bar.IsChampion = champion;
		bar.BuffView = Build.Add<BuffView>("BuffView", go.transform);
		bar.BuffView.SpecialBuffPrefab = Build.Prefab("SpecialBuff", typeof(SpecialBuffView));
		return go;
	}

	public static MenuList ActionList(string name, Transform parent)
	{
		MenuList list = Build.List(name, parent, 4);
		list.MenuItemPrefab = ActionItem;
		return list;
	}

	public static BackupMonsterList BackupList(string name, Transform parent)
	{
		BackupMonsterList list = Build.Add<BackupMonsterList>(name, parent);
		list.Portraits = Build.Many<MonsterPortrait>(6, "Portrait", list.transform);
		return list;
	}

	// A fighter's slot on the pre-battle menu is a menu item itself, whose label is the monster's name.
	public static void Summary(MonsterStartCombatSummary summary)
	{
		Build.Add<ColorTweenOverwriter>(summary);
		summary.Name = Build.Add<tk2dTextMesh>("Name", summary.transform);
		summary.MenuItem = Build.Add<MenuListItem>(summary);
		summary.MenuItem.Text = summary.Name;
		summary.MenuItem.boundingSprite = Build.Add<tk2dSprite>("Bounds", summary.transform);
		summary.ElementView = Build.Add<ElementView>("ElementView", summary.transform);
		summary.ElementView.Weaknesses = Build.Many<tk2dSprite>(4, "Weakness", summary.ElementView.transform);
		summary.ElementView.Resists = Build.Many<tk2dSprite>(4, "Resist", summary.ElementView.transform);
		summary.ElementView.Attacks = Build.Many<tk2dSprite>(4, "Attack", summary.ElementView.transform);
	}

	public static void Caption(Component owner, string field, string text)
	{
		tk2dTextMesh mesh = Build.Add<tk2dTextMesh>(field, owner.transform);
		mesh.text = text;
		Set(owner, field, mesh);
	}

	// Sets a serialized field, private ones too, as a scene file would.
	public static void Set(object owner, string field, object value)
	{
		owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
	}
}
