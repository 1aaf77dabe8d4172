using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// The story's share: the name menu's keyboard, the intro's skip prompt, the saving sign, the save-slot browser, and the maps where a
// new game begins: the mountain path of the intro (the keepers' ceremony, the familiars to choose, the intro's graph), the path
// beyond it and a hut on that path.
public static partial class Scenes
{
	public const string IntroMap = "MountainPath_Intro";
	public const string PathMap = "MountainPath_Center1";
	public const string HutMap = "MountainPath_Hut";

	static partial void RegisterStoryMaps()
	{
		// West of the keepers' stronghold: two cells of the intro's ledge, then one cell of path (its left edge leads back) with a hut.
		Maps.Area("Mountain Path", -4f, 0f);
		Maps.Register(IntroMap, "Mountain Path", 0, 0, 2, 1, false, () =>
		{
			Assets.NextNodeId = 491;
			Maps.Start(20, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Edge(EDirection.Right, 2, 8);
			Intro();
		});
		Maps.Register(PathMap, "Mountain Path", 2, 0, 1, 1, false, () =>
		{
			Maps.Start(4, 2);
			Maps.Floor();
			Maps.Ground(29, 2, 1, 18);
			Maps.Edge(EDirection.Left, 2, 8);
			Maps.Door(14, 2);
		});
		// A shepherd's hut on the path: its door leads back out.
		Maps.Register(HutMap, "Mountain Path", 2, 0, 1, 1, true, () =>
		{
			Maps.Start(4, 2);
			Maps.Floor();
			Maps.Ground(0, 2, 1, 18);
			Maps.Ground(29, 2, 1, 18);
			Maps.Door(4, 2);
		});
	}

	static partial void BuildStory(GameController game)
	{
		// The name menu: ten columns of letter keys in three rows (upper case first: the menu starts shifted), and a bottom row of
		// Shift, Space (columns 1-5), Backspace and Confirm (columns 7-9). Its list sits on the menu itself, which it opens.
		NameMenu names = UI.NameMenu;
		names.MenuList = Build.Add<MenuList>(names);
		names.MenuList.MenuItemPrefab = Assets.MenuItem;
		names.MenuList.MaxItemsPerList = 4;
		names.CharacterKeys = new List<MenuListItem>();
		foreach (char key in "ABCDEFGHIJKLMNOPQRSTUVWXYZ.-_^")
			names.CharacterKeys.Add(Build.Item("Key " + key, names.transform, key.ToString()));
		names.ShiftKey = Build.Item("Shift", names.transform, "Shift");
		names.SpaceKey = Build.Item("Space", names.transform, "Space");
		names.BackspaceKey = Build.Item("Backspace", names.transform, "Back");
		names.ConfirmKey = Build.Item("Confirm", names.transform, "OK");

		// The area title's background is the banner's own sprite (its colour tween runs on the banner's object).
		UI.AreaTitle.Background = Build.Add<tk2dSprite>(UI.AreaTitle);

		// The sign shown while a map change saves the game.
		UI.SavingSign = Build.Obj("SavingSign", UI.transform);
		Build.Add<tk2dTextMesh>("Text", UI.SavingSign.transform).text = "Saving...";

		GameObject skip = Build.Obj("SkipIntro", UI.transform);
		Build.Add<tk2dTextMesh>("Text", skip.transform).text = "Press Cancel again to skip the intro";
		UI.SkipIntro = skip;
	}

	// The keepers' ceremony. The hero stands at the intro script's mark; the graph asks for the familiar choice (KeepersIntro opens
	// the choice), a keeper greets the new keeper while the ceremony lasts, and once the keepers have gone (IntroPlayed) the
	// familiar is named, its forced place is released and the intro is over. The first node's ID is the one the save migration
	// marks for saves from before the choice existed (TriggerOnce491).
	static void Intro()
	{
		GameObject mark = Build.Obj("IntroScript");
		mark.tag = "IntroScript";
		mark.transform.position = new Vector3(20 * Maps.Tile + Maps.Tile / 2, 2 * Maps.Tile + 12f, 0f);
		ScriptOwner script = mark.AddComponent<ScriptOwner>();

		KeepersIntro intro = Build.Add<KeepersIntro>("KeepersIntro");
		intro.IntroScript = script;
		NPC keeper = IntroPerson("Keeper Aldric", 26);
		intro.Keepers = new List<GameObject> { keeper.gameObject };
		intro.Familiars = new List<GameObject> { IntroFamiliar(28) };
		intro.BlackLayer = IntroSprite("BlackLayer", intro.transform, 2);
		intro.BlackLayer.GetComponent<tk2dSprite>().color = Color.black;
		intro.ProtagonistBig = IntroSprite("ProtagonistBig", intro.transform, 1);
		intro.FamiliarBig = IntroSprite("FamiliarBig", intro.transform, 1);

		// The choice: one familiar a column, its name, stats and elements beside it.
		intro.SelectFamiliarMenu = Build.List("SelectFamiliar", intro.transform, 1);
		intro.FamiliarButtons = new List<SelectFamiliarButton>();
		foreach (GameObject familiar in new[] { Assets.WolfFamiliar, Assets.FaeFamiliar })
		{
			MenuListItem item = Build.Item(familiar.name, intro.SelectFamiliarMenu.transform, familiar.GetComponent<Monster>().Name);
			SelectFamiliarButton button = item.gameObject.AddComponent<SelectFamiliarButton>();
			button.MenuItem = item;
			button.FamiliarPrefab = familiar;
			button.FamiliarSprite = IntroSprite("Sprite", item.transform, 1);
			intro.FamiliarButtons.Add(button);
		}
		intro.FamiliarInfoRoot = Build.Obj("FamiliarInfo", intro.transform);
		intro.FamiliarName = Build.Add<tk2dTextMesh>("Name", intro.FamiliarInfoRoot.transform);
		intro.FamiliarBaseStats = StatsView(intro.FamiliarInfoRoot.transform);
		intro.ElementSprites = Build.Many<tk2dSprite>(3, "Element", intro.FamiliarInfoRoot.transform);
		intro.ElementNames = Build.Many<tk2dTextMesh>(3, "ElementName", intro.FamiliarInfoRoot.transform);

		// Once the keepers have gone a wild blob roams west of the hero, near enough to be met, too far to come by itself.
		MonsterEncounter first = new GameObject("FirstEncounter").AddComponent<MonsterEncounter>();
		first.transform.position = Maps.At(8, 2);
		first.MonsterBoundsRange = 60f;
		first.AutoStart = false;
		first.overrideDirection = -1;
		first.PredefinedMonsters = new MonsterEncounter.EncounterConfig();
		first.PredefinedMonsters.SetDefaults();
		first.PredefinedMonsters.Monster = new[] { Assets.Blob };
		intro.FirstEncounter = first;

		// The bird that brought the hero glides down and lands.
		GameObject bird = new GameObject("Vaero");
		bird.transform.position = Maps.At(34, 12);
		bird.AddComponent<tk2dSprite>().SetSprite(Assets.IntroArt, 3);
		bird.AddComponent<tk2dSpriteAnimator>().Library = Assets.IntroClips.GetComponent<tk2dSpriteAnimation>();
		VaeroIntro flight = bird.AddComponent<VaeroIntro>();
		flight.MovementSpeed = new Vector3(-60f, -80f, 0f);
		flight.Acceleration = new Vector3(15f, 35f, 0f);
		flight.LandTime = 2f;

		// The start: after the fade-in a voice asks for the choice, which KeepersIntro waits on.
		ScriptNode node = Assets.Node<TriggerOnceCondition>(script);
		WaitAction arrive = Assets.Link(node, Assets.Node<WaitAction>(script));
		arrive.Duration = 2f;
		DialogueAction ask = Assets.Link(arrive, Say(script, null, "Young keeper, choose the spirit that will walk beside you."));
		ask.IsNarration = true;
		ask.AutoCloseTime = 2f;
		Assets.Link(ask, SetFlag(script, "StartFamiliarChoice"));

		// The ceremony: once the familiar is chosen and the keepers are there, one of them greets the new keeper.
		BoolCondition chosen = Assets.Node<BoolCondition>(script);
		chosen.VariableName = "FamiliarChoiceCompleted";
		node = Assets.Link(chosen, Assets.Node<TriggerOnceCondition>(script));
		WaitAction gather = Assets.Link(node, Assets.Node<WaitAction>(script));
		gather.Duration = 3f;
		node = Assets.Link(gather, Say(script, keeper.gameObject, "Welcome, {PlayerName}. The keepers have waited for you."));
		Assets.Link(node, Say(script, keeper.gameObject, "Your familiar is your first companion. Guard it well."));

		// The naming: once the keepers have gone (at once after a skip), the familiar gets its name; then it follows freely.
		BoolCondition gone = Assets.Node<BoolCondition>(script);
		gone.VariableName = "IntroPlayed";
		BoolCondition unnamed = Assets.Link(gone, Assets.Node<BoolCondition>(script));
		unnamed.VariableName = "FamiliarNamed";
		unnamed.IsSet = false;
		BoolCondition skipped = Assets.Link(unnamed, Assets.Node<BoolCondition>(script));
		skipped.VariableName = "SecondIntroSkipped";
		NameFamiliarAction naming = Assets.Link(skipped, Assets.Node<NameFamiliarAction>(script), 0);
		WaitAction farewell = Assets.Link(skipped, Assets.Node<WaitAction>(script), 1);
		farewell.Duration = 14f;
		farewell.Cinematic = false;
		Assets.Link(farewell, naming);
		node = Assets.Link(Assets.Link(naming, SetFlag(script, "FamiliarNamed")), SetFlag(script, "FinishedIntro"));
		Assets.Link(node, Assets.Node<PositionFollowerAction>(script)).Type = PositionFollowerAction.PositioningType.Clear;
	}

	static SetBoolAction SetFlag(ScriptOwner owner, string flag)
	{
		SetBoolAction set = Assets.Node<SetBoolAction>(owner);
		set.VariableName = flag;
		return set;
	}

	static GameObject IntroSprite(string name, Transform parent, int sprite)
	{
		GameObject go = Build.Obj(name, parent);
		go.AddComponent<tk2dSprite>().SetSprite(Assets.IntroArt, sprite);
		return go;
	}

	// A keeper standing on the floor at tile x (a plain object: an NPC's empty follower field means none).
	static NPC IntroPerson(string name, int x)
	{
		GameObject go = new GameObject(name);
		go.transform.position = Maps.At(x, 2, 1, 2);
		NPC npc = go.AddComponent<NPC>();
		npc.Name = name;
		go.AddComponent<tk2dSprite>().SetSprite(Assets.IntroArt, 0);
		go.AddComponent<tk2dSpriteAnimator>().Library = Assets.IntroClips.GetComponent<tk2dSpriteAnimation>();
		return npc;
	}

	// The keeper's familiar: a fae, shown as a wolf when the hero chose the fae.
	static GameObject IntroFamiliar(int x)
	{
		GameObject go = new GameObject("KeeperFamiliar");
		go.transform.position = Maps.At(x, 2);
		go.AddComponent<tk2dSprite>().SetSprite(Assets.IntroArt, 0);
		go.AddComponent<tk2dSpriteAnimator>();
		go.AddComponent<MonsterVisuals>();
		FamiliarNPC familiar = go.AddComponent<FamiliarNPC>();
		familiar.FamiliarPrefab = Assets.FaeFamiliar;
		familiar.WolfPrefab = Assets.WolfFamiliar;
		familiar.FlyingOffset = 8f;
		return go;
	}
}
