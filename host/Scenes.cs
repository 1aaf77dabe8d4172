/*
 * Builds, in code, the two scenes the game loads by name, and gathers each part's maps. Register
 * hands the MainScene and MainMenu builders to SceneManager, then lets each partial part register
 * its maps. Session.Boot calls it before loading the first scene, so the maps exist before any
 * scene is built. MainScene creates the controller object, the player and its managers, the game's
 * managers and camera, and the UI tree. Then it runs each part's Build hook in a fixed order and
 * ends with Build.Finish. MainMenu builds the title menu, save browser and credits the same way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scenes the code loads by name, built as the engine's scene files would hold them.
public static partial class Scenes
{
	/// <summary>
	/// MainScene sets these as it builds, so other parts can reach the newest scene's controllers;
	/// they stay unset until MainScene has run.
	/// </summary>
	public static GameController Game;
	public static UIController UI;

	/// <summary>
	/// This must run before SceneManager.LoadScene names either scene, and before MainScene builds:
	/// BuildWorld copies Maps.All into WorldData, so every map must already be registered.
	/// </summary>
	public static void Register()
	{
		SceneManager.RegisterScene("MainScene", MainScene);
		SceneManager.RegisterScene("MainMenu", MainMenu);
		RegisterWorldMaps();
		RegisterStoryMaps();
		RegisterScriptMaps();
		RegisterCombatMaps();
		RegisterServiceMaps();
	}

	// Each part of the game adds its maps and its share of MainScene in a file of its own (Scenes.<Part>.cs).
	static partial void RegisterWorldMaps();
	static partial void RegisterStoryMaps();
	static partial void RegisterScriptMaps();
	static partial void RegisterCombatMaps();
	static partial void RegisterServiceMaps();
	/// <summary>
	/// The Build hooks run inside the scene builders, after the shared objects exist. A partial
	/// method with no implementing declaration is removed, along with every call to it.
	/// </summary>
	static partial void BuildWorld(GameController game);
	static partial void BuildStory(GameController game);
	static partial void BuildMonsters(GameController game);
	static partial void BuildScriptUI(UIController ui);
	static partial void BuildCombatUI(UIController ui);
	static partial void BuildMenus(UIController ui);
	static partial void BuildServices(UIController ui);
	static partial void BuildOptions(UIController ui);
	static partial void BuildTitle(MainMenu menu);

	static void MainScene()
	{
		// The input controller updates first, as the code asks of it; the player starts before the game controller, whose test setup
		// uses the follower that the player's Start creates.
		GameObject controllerObject = Build.Obj("GameController");
		controllerObject.AddComponent<InputController>();
		PlayerController player = Build.Add<PlayerController>("Player");
		Build.Add<tk2dSprite>(player);
		Build.Add<tk2dSpriteAnimator>(player);
		Build.Add<MonsterManager>(player);
		Build.Add<PlayerStateManager>(player);
		player.Inventory = Build.Add<InventoryManager>(player);
		player.Minimap = Build.Add<MinimapManager>(player);
		player.Physics = Build.Add<PlayerPhysics>(player);
		player.Rank = Build.Add<KeeperRank>(player);
		player.FollowerClass = Assets.Follower;

		// The game controller, combat controller, state manager and target selector share one
		// object with the input controller, added after it and after the player.
		GameController game = Game = controllerObject.AddComponent<GameController>();
		controllerObject.AddComponent<CombatController>();
		controllerObject.AddComponent<GameStateManager>();
		controllerObject.AddComponent<TargetSelector>();
		// Each manager gets its own named object, and GameController keeps the reference that the
		// parts' Build hooks use later.
		game.ProgressManager = Build.Add<ProgressManager>("ProgressManager");
		game.SaveGameManager = Build.Add<SaveGameManager>("SaveGameManager");
		game.OptionsManager = Build.Add<OptionsManager>("OptionsManager");
		game.WorldData = Build.Add<WorldData>("WorldData");
		game.Prefabs = Build.Add<Prefabs>("Prefabs");
		game.Prefabs.SelectionArrow = Assets.Sprite;
		game.Audio = Build.Add<AudioController>("AudioController");
		game.SFX = Build.Add<SFXController>("SFXController");
		game.InputManager = Build.Add<Rewired.InputManager>("InputManager");
		game.Camera = Build.Add<CameraController>("Camera");
		Build.Add<PixelCamera2D>(game.Camera);
		Build.Add<CameraBlurTween>(game.Camera);
		// Save data starts with an empty encounter text asset.
		game.SaveGameManager.EncounterData = Build.Text("EncounterData", "");

		UIController ui = UI = Build.Add<UIController>("UI");
		ui.Overlay = Build.Add<OverlayController>("Overlay", ui.transform);
		ui.OptionsMenu = Build.Add<OptionsMenu>("OptionsMenu", ui.transform);
		// Both option columns are built with the same count, 7, so captions and base options pair
		// up one to one.
		ui.OptionsMenu.Captions = Build.List("Captions", ui.OptionsMenu.transform, 7);
		ui.OptionsMenu.BaseOptions = Build.List("BaseOptions", ui.OptionsMenu.transform, 7);
		ui.NameMenu = Build.Add<NameMenu>("NameMenu", ui.transform);
		ui.PopupController = Build.Add<PopupController>("Popups", ui.transform);
		// The monster shown evolving has its animator on its own sprite; the request's buttons say Ok and Cancel.
		ui.PopupController.FromMonster = Build.Add<tk2dSprite>("FromMonster", ui.PopupController.transform);
		ui.PopupController.FromMonsterAnimator = ui.PopupController.FromMonster.gameObject.AddComponent<tk2dSpriteAnimator>();
		// The popup's two request buttons are built with Ok and Cancel and passed through
		// Localized before they are stored.
		ui.PopupController.ConfirmButton = Localized(Build.Item("ConfirmButton", ui.PopupController.transform, "Ok"));
		ui.PopupController.CancelButton = Localized(Build.Item("CancelButton", ui.PopupController.transform, "Cancel"));
		ui.Dialogue = Build.Add<DialogueView>("Dialogue", ui.transform);
		ui.MultiChoicePopup = Build.Add<MultiChoicePopup>("MultiChoicePopup", ui.transform);
		ui.ButtonPopup = Build.Add<ButtonPopup>("ButtonPopup", ui.transform);
		ui.CombatUI = Build.Add<CombatUIController>("CombatUI", ui.transform);
		ui.BuffInfoOverlay = Build.Add<BuffInfoOverlay>("BuffInfoOverlay", ui.transform);
		ui.Minimap = Build.Add<MinimapView>("Minimap", ui.transform);
		ui.AreaTitle = Build.Add<AreaTitle>("AreaTitle", ui.transform);
		ui.ShadeLayer = Build.Add<ShadeLayer>("ShadeLayer", ui.transform);
		ui.IngameMenu = Build.Add<IngameMenuController>("IngameMenu", ui.transform);
		ui.EvolveMenu = Build.Add<EvolveMenu>("EvolveMenu", ui.transform);
		ui.TradeMenu = Build.Add<TradeMenu>("TradeMenu", ui.transform);
		ui.UpgradeMenu = Build.Add<UpgradeMenu>("UpgradeMenu", ui.transform);
		ui.MonsterArmy = Build.Add<MonsterArmyMenu>("MonsterArmy", ui.transform);
		ui.DuelChallenge = Build.Add<DuelChallengeMenu>("DuelChallenge", ui.transform);
		ui.ChampionChallenge = Build.Add<ChampionChallengeMenu>("ChampionChallenge", ui.transform);
		ui.CombatUI.StartMenu = Build.Add<StartCombatMenu>("StartMenu", ui.CombatUI.transform);
		// Each side of the combat start menu gets 6 monster summaries, and the in-game summary
		// below gets the same count.
		ui.CombatUI.StartMenu.Monsters = Build.Many<MonsterStartCombatSummary>(6, "Monster", ui.CombatUI.StartMenu.transform);
		ui.CombatUI.StartMenu.Enemies = Build.Many<MonsterStartCombatSummary>(6, "Enemy", ui.CombatUI.StartMenu.transform);
		ui.IngameMenu.Summary = Build.Add<IngameMenuSummary>("Summary", ui.IngameMenu.transform);
		ui.IngameMenu.Summary.Summaries = Build.Many<MonsterSummary>(6, "Summary", ui.IngameMenu.Summary.transform);
		// The part hooks run only after the whole UI tree exists. BuildWorld, for one, sets
		// UI.Minimap.TilePrefab and game.WorldData.Maps, which need the minimap view and WorldData
		// built above.
		BuildWorld(game);
		BuildStory(game);
		BuildMonsters(game);
		BuildScriptUI(ui);
		BuildCombatUI(ui);
		BuildMenus(ui);
		BuildServices(ui);
		BuildOptions(ui);
		// Build.Finish comes last, once every part has added its objects.
		Build.Finish();
	}

	static void MainMenu()
	{
		MainMenu menu = Build.Add<MainMenu>("MainMenu");
		// The five buttons are items of one menu list, in the order they are added.
		menu.MenuList = Build.List("MenuList", menu.transform);
		menu.ButtonNewGame = Build.Item("NewGame", menu.MenuList.transform, "New Game");
		menu.ButtonContinue = Build.Item("Continue", menu.MenuList.transform, "Continue");
		menu.ButtonOptions = Build.Item("Options", menu.MenuList.transform, "Options");
		menu.ButtonCredits = Build.Item("Credits", menu.MenuList.transform, "Credits");
		menu.ButtonExit = Build.Item("Exit", menu.MenuList.transform, "Exit");
		// The notice animates its own object as its root element, and the menu holds that same
		// object as EAIntro.
		UIOpeningAnim notice = Build.Add<UIOpeningAnim>("EAIntro", menu.transform);
		notice.RootElement = notice.gameObject;
		menu.EAIntro = notice.gameObject;
		Build.Add<tk2dTextMesh>("Notice", menu.EAIntro.transform).text = "Early Access";
		menu.SaveGameMenu = Build.Add<SaveGameMenu>("SaveGameMenu", menu.transform);
		// The save browser and the credits are both given the menu, so each can refer back to it.
		menu.SaveGameMenu.MainMenu = menu;
		// The browser opens and hides itself through its menu list, which shows and hides its own object.
		menu.SaveGameMenu.MenuList = Build.Add<MenuList>(menu.SaveGameMenu);
		menu.SaveGameMenu.MenuList.MenuItemPrefab = Assets.SaveSlot;
		// The save browser lists save-slot items made from Assets.SaveSlot, with MaxItemsPerList
		// set to 3.
		menu.SaveGameMenu.MenuList.MaxItemsPerList = 3;
		menu.Credits = Build.Add<Credits>("Credits", menu.transform);
		menu.Credits.MainMenu = menu;
		menu.Credits.CreditsText = Assets.CreditsText;
		// The credits get two text meshes for their content, filled from Assets.CreditsText.
		menu.Credits.Content = Build.Many<tk2dTextMesh>(2, "Content", menu.Credits.transform);
		// The title part runs after the list, notice, save browser and credits exist, and
		// Build.Finish follows it.
		BuildTitle(menu);
		Build.Finish();
	}
}
