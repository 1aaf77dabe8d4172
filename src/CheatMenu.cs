/*
 * A debug cheat menu that Tab opens in debug builds or when GameController.EnableCheats is set. It
 * fills a MenuList with named actions and maps each label to its handler through a dictionary.
 * Open picks the combat or exploration set, locks whatever target selector or top menu was active,
 * and starts a cinematic; Close undoes these using the same branches. Choosing an item looks up
 * its label, closes the menu first for cheats registered to close it, and then runs the handler.
 * Update also drives a free camera mode that pans within the map bounds until Tab returns to
 * exploring.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CheatMenu : MonoBehaviour
{
	public MenuList MenuList;
	public tk2dTiledSprite Header;
    public tk2dSlicedSprite Background;
    public BoolsMenu BoolsMenu;

	/// <summary>
	/// Guards Open against running twice, and tells Update whether Tab should close the menu or,
	/// outside camera mode, open it.
	/// </summary>
	protected bool isOpen = false;
	/// <summary>
	/// Keyed by the visible label, so two cheats with the same name would make Dictionary.Add
	/// throw; cleared and refilled on every Open.
	/// </summary>
	protected Dictionary<string, CheatDelegate> cheats = new Dictionary<string, CheatMenu.CheatDelegate>();
	/// <summary>
	/// Labels are only ever appended here, so a label can appear more than once; OnItemSelected
	/// only tests membership, so repeats change nothing.
	/// </summary>
	protected List<string> cheatsCloseMenu = new List<string>();

    /// <summary>
    /// Activating the BoolsMenu object at load lets Unity initialise its components before SetBools
    /// first opens it.
    /// </summary>
    void Awake()
    {
		BoolsMenu.gameObject.SetActive(true);
    }

	// Use this for initialization
	void Start ()
	{
		// Collapses the menu to zero width and height at start; z keeps scale 1.
		transform.localScale = new Vector3(0, 0, 1);
		MenuList.OnItemSelected += OnItemSelected;
		MenuList.OnSelectionCancelled += OnSelectionCancelled;
	}

	public void Open()
	{
		if (isOpen)
			return;
		
		isOpen = true;
		// Clearing both the list and the dictionary before adding keeps the labels unique, which
		// Dictionary.Add in AddCheat requires.
		MenuList.Clear();
		cheats.Clear();

		// In combat the player may be picking a target or using a command menu; whichever is
		// active is locked while the cheats are up, and Close unlocks it by the same test.
		if (GameStateManager.Instance.IsCombat()) {
			if (CombatController.Instance.TargetSelector.IsSelecting)
				CombatController.Instance.TargetSelector.IsLocked = true;
			else if (MenuList.MenuStack.Count > 0)
				MenuList.MenuStack[MenuList.MenuStack.Count - 1].SetLocked(true);
			
			AddCheat("Win Combat", WinCombat);
			AddCheat("Lose Combat", LoseCombat);
			AddCheat("Reset Monster Turns", ResetMonsterTurns);
			AddCheat("Shield Enemies", ShieldEnemies);
			AddCheat("Damage Player Monsters", DamageOwnMonsters);
			
			// Both branches then open the list, show this object and start a cinematic keyed on
			// this component; Close ends that cinematic.
			MenuList.Open(true, 0.1f);
			gameObject.SetActive(true);
			GameStateManager.Instance.StartCinematic(this);
		} else {
			if (MenuList.MenuStack.Count > 0)
				MenuList.MenuStack[MenuList.MenuStack.Count - 1].SetLocked(true);

			AddCheat("Uncover Map", UncoverMap);
			AddCheat("Add Items", AddItems);
			AddCheat("Add All Items", AddAllItems);
			AddCheat("Add Monsters", AddMonsters);
			AddCheat("Disable Music", DisableMusic);
			AddCheat("Navigate Camera Mode", NavigateCameraMode);
			AddCheat("Respawn Enemies", RespawnEnemies);
			AddCheat("Enable Shifting", EnableShifting);
			AddCheat("SetKeeperRank", SetKeeperRank);
			// Passes false because this cheat opens the BoolsMenu submenu on top of this one, so
			// this menu must stay open.
			AddCheat("Set Bools", SetBools, false);

			MenuList.Open(true, 0.1f);
			gameObject.SetActive(true);
			GameStateManager.Instance.StartCinematic(this);
		}
		// Runs after all items are added so the background and header fit the final list.
		Utils.AdjustSizeToMenu(MenuList, Background, Header);
	}

	/// <summary>
	/// The label is both the menu text and the dictionary key, so OnItemSelected can find the
	/// handler from the selected item's text. With closesMenu false the menu stays up after
	/// selection.
	/// </summary>
	void AddCheat(string cheatName, CheatDelegate delegateFunction, bool closesMenu = true)
	{
		MenuList.AddTextItem(cheatName);
		cheats.Add(cheatName, delegateFunction);

		if (closesMenu)
			cheatsCloseMenu.Add(cheatName);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Handles three cases each frame. While the menu is open, Tab closes it, but only while
		// the list accepts selection. In NavigateCamera state, input pans the camera. Otherwise,
		// in debug builds or with cheats enabled, Tab opens the menu.
		if (isOpen)
		{
			if (Input.GetKeyDown(KeyCode.Tab) && MenuList.IsSelecting) {
				Close();
			}
		}
		else if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.NavigateCamera))
		{
			// Pan speed in world units per second, scaled by Time.deltaTime so it does not depend
			// on frame rate; at 60 fps one frame moves about 4.17 units.
			const float MAX_CAMERA_VELOCITY = 250;
			
			Vector3 pos = CameraController.Instance.CurrentPos;
			
			// camera controls
			if (InputController.Instance.GetKey(EInputType.Left))
				pos += Vector3.left * MAX_CAMERA_VELOCITY * Time.deltaTime;
			else if (InputController.Instance.GetKey(EInputType.Right))
				pos += Vector3.right * MAX_CAMERA_VELOCITY * Time.deltaTime;
			// The axes use separate if chains, so diagonal panning works. Within an axis, Left
			// wins over Right and Up wins over Down.
			if (InputController.Instance.GetKey(EInputType.Up))
				pos += Vector3.up * MAX_CAMERA_VELOCITY * Time.deltaTime;
			else if (InputController.Instance.GetKey(EInputType.Down))
				pos += Vector3.down * MAX_CAMERA_VELOCITY * Time.deltaTime;
			
			// keep inside map bounds
			Vector3 tileOrigin = CameraController.Instance.Map.data.tileOrigin;
			// Far corner of the map in world units: tile count times tile size, offset by the map
			// origin.
			Vector3 mapSize = new Vector3(CameraController.Instance.Map.width * CameraController.Instance.tileSize + tileOrigin.x, CameraController.Instance.Map.height * CameraController.Instance.tileSize + tileOrigin.y, 0);
			
			float width, height;
			// Visible world size is the screen extents divided by the zoom factor. The camera
			// centre is then clamped to half that size from each edge, so a 400-wide view on a map
			// spanning 0 to 1000 keeps x between 200 and 800.
			width = CameraController.Instance.TKCamera.ScreenExtents.width * (1f / CameraController.Instance.TKCamera.ZoomFactor);
			height = CameraController.Instance.TKCamera.ScreenExtents.height * (1f / CameraController.Instance.TKCamera.ZoomFactor);
			
			// The clamped position is rounded to whole units, and z is fixed at -200.
			pos = new Vector3(Mathf.Round(Mathf.Clamp(pos.x, tileOrigin.x + width / 2, mapSize.x - width / 2)),
			                  Mathf.Round(Mathf.Clamp(pos.y, tileOrigin.y + height / 2, mapSize.y - height / 2)),
			                  -200f);
			
			CameraController.Instance.SetPosition(pos);
			
			// revert back to moving player
			if (Input.GetKeyDown(KeyCode.Tab)) {
				// Tab leaves camera mode: it restores the Exploring state, re-enables the player
				// object and shows the minimap.
				GameStateManager.Instance.SetState(GameStateManager.GameStates.Exploring);
				PlayerController.Instance.gameObject.SetActive(true);
				UIController.Instance.Minimap.Show();
			}
		}
		else if (Debug.isDebugBuild || GameController.EnableCheats)
		{
			if (Input.GetKeyDown(KeyCode.Tab)) {
				Open();
			}
		}
	}

	/// <summary>
	/// Besides closing the list and ending the cinematic, Close shuts the bools submenu, which Set
	/// Bools leaves open above this menu. It then unlocks whatever Open locked, using the same
	/// combat test.
	/// </summary>
	public void Close()
	{
		MenuList.Close();
		GameStateManager.Instance.EndCinematic(this);
        isOpen = false;

        if (BoolsMenu.IsOpen)
            BoolsMenu.Close();

        if (GameStateManager.Instance.IsCombat()) {
			if (CombatController.Instance.TargetSelector.IsSelecting)
				CombatController.Instance.TargetSelector.IsLocked = false;
			else if (MenuList.MenuStack.Count > 0)
				MenuList.MenuStack[MenuList.MenuStack.Count - 1].SetLocked(false);
		} else {
			if (MenuList.MenuStack.Count > 0)
				MenuList.MenuStack[MenuList.MenuStack.Count - 1].SetLocked(false);
		}
	}

	protected void OnItemSelected(MenuListItem menuItem)
	{
		// Close runs before the handler, so a closing cheat executes after the cinematic has ended
		// and the locked selector or menu has been released.
		if (cheatsCloseMenu.Contains(menuItem.Text.text))
			Close();

		// Any item whose text was not registered through AddCheat would raise KeyNotFoundException
		// here.
		cheats[menuItem.Text.text]();
	}
	
	// HANDLERS
	
	protected delegate void CheatDelegate();
	
	/// <summary>
	/// Loads a minimap entry for every map in the world data and marks it fully explored, then
	/// resets the player's marker on the UI minimap.
	/// </summary>
	void UncoverMap()
	{
		foreach (var mapData in GameController.Instance.WorldData.Maps) {
			MinimapEntry entry = PlayerController.Instance.Minimap.LoadMapData(mapData);
            entry.ExploreAll();
		}

        UIController.Instance.Minimap.ResetPlayerPosition();
	}

	void AddItems()
	{
		// Adds one of each configured cheat item, skipping entries that have no BaseItem
		// component.
		foreach (var cheatItem in GameController.Instance.CheatItems) {
			BaseItem item = cheatItem.GetComponent<BaseItem>();
			if (item != null)
            {
				PlayerController.Instance.Inventory.AddItem(item, 1);
            }
		}
	}

	void AddAllItems()
	{
		// Adds one of every referenceable object in the world data that is a BaseItem.
		foreach (var referenceable in GameController.Instance.WorldData.Referenceables) {
            BaseItem item = referenceable as BaseItem;
            if (item != null)
            {
                PlayerController.Instance.Inventory.AddItem(item, 1);
            }
		}
	}
	
	void AddMonsters()
	{
		GameController.Instance.AddPlayerTestMonsters();
	}
	
	void DisableMusic()
	{
		// Sets the global audio flag as well as stopping the music that is playing now.
		GameController.DisableAudio = true;
		AudioController.Instance.StopBGM();
	}
	
	/// <summary>
	/// Hides the player, the minimap and the version string, and enters the NavigateCamera state
	/// that Update pans with; Tab in Update switches back to Exploring.
	/// </summary>
	void NavigateCameraMode()
	{
        PlayerController.Instance.gameObject.SetActive(false);
		GameStateManager.Instance.SetState(GameStateManager.GameStates.NavigateCamera);
		UIController.Instance.Minimap.Hide(true);
		UIController.Instance.VersionString.gameObject.SetActive(false);
	}

	void RespawnEnemies()
	{
		// respawn encounters
		ProgressManager.Instance.ResetRecentlySolvedEncounters();

		// kill and respawn existing encounters
		UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		// Searches every GameObject in the scene, but only encounters already marked completed get
		// their enemies spawned again.
		foreach (GameObject go in objs) {
			MonsterEncounter me = go.GetComponent<MonsterEncounter>();
			if (me != null && me.IsCompleted)
				me.SpawnEnemies();
		}
	}

    void EnableShifting()
    {
        // Sets the "SanctuaryShifted" progress flag to true.
        ProgressManager.Instance.SetBool("SanctuaryShifted", true);
    }

    void SetKeeperRank()
    {
        // Offers every EKeeperRank name. ConfirmRankSelect casts the chosen index straight back to
        // EKeeperRank, so positions in the name list must match the enum values.
        MultiChoicePopup.Instance.Open(true, ConfirmRankSelect, "Select Rank", Enum.GetNames(typeof(EKeeperRank)));
    }

    void ConfirmRankSelect(int index)
    {
        // A negative index is treated as no choice. Otherwise the champion scores are cleared and
        // refilled from the monster journal, recording a kill with the value 3 for each champion
        // until ChampionScores holds as many entries as the chosen rank requires. For example, a
        // rank that needs 5 stops after the fifth champion.
        if (index >= 0)
        {
            ProgressManager.Instance.ChampionScores.Clear();

            int score = PlayerController.Instance.Rank.GetChampionsRequiredForRank((EKeeperRank)index);

            foreach (var monsterJournalEntry in GameController.Instance.MonsterJournalList)
            {
                if (ProgressManager.Instance.ChampionScores.Count >= score)
                    break;
                
                // check if champion
                if (monsterJournalEntry.GetComponent<SkillManager>().GetChampionPassive() != null)
                    ProgressManager.Instance.ChampionKilled(monsterJournalEntry.GetComponent<Monster>(), 3);
            }

        }
    }

    /// <summary>
    /// Locks this list so input goes to the bools submenu; this cheat was registered not to close
    /// the menu.
    /// </summary>
    void SetBools()
    {
        MenuList.SetLocked(true);
        BoolsMenu.Open();
    }

    /// <summary>
    /// Hits every enemy for twice its maximum health and checks each for death. It then closes the
    /// command menu, and the start menu if open, before asking the controller to check for the end
    /// of combat.
    /// </summary>
    void WinCombat()
    {
        foreach (var enemy in CombatController.Instance.Enemies)
        {
            enemy.Hit(enemy.MaxHealth * 2, false, EElement.Neutral, EElement.Neutral, 0.2f, true, true, false);
            enemy.CheckDeath();
        }

        // work around
        if (CombatController.Instance.BackupEnemies != null)
            CombatController.Instance.BackupEnemies.Clear();
        // Closed before CheckEndCombat runs.
        CombatUIController.Instance.Menu.Close();
        // Before the fight has started, the pre-battle menu is the one open.
        if (CombatUIController.Instance.StartMenu.Menu.IsOpen)
            CombatUIController.Instance.StartMenu.Close();
        CombatController.Instance.CheckEndCombat();
    }

    /// <summary>
    /// Does the same as WinCombat, but to the player's monsters and their backup list.
    /// </summary>
    void LoseCombat()
    {
        foreach (var playerMonster in CombatController.Instance.PlayerMonsters)
        {
            playerMonster.Hit(playerMonster.MaxHealth * 2, false, EElement.Neutral, EElement.Neutral, 0.2f, true, true, false);
            playerMonster.CheckDeath();
        }

        // work around
        if (CombatController.Instance.BackupPlayerMonsters != null)
            CombatController.Instance.BackupPlayerMonsters.Clear();

        CombatUIController.Instance.Menu.Close();
        if (CombatUIController.Instance.StartMenu.Menu.IsOpen)
            CombatUIController.Instance.StartMenu.Close();
        CombatController.Instance.CheckEndCombat();
    }

    /// <summary>
    /// Resets the turn counter to 1. Each player monster then gets one round of mana regeneration
    /// and a new combat round, followed by upkeep effects for the player side.
    /// </summary>
    void ResetMonsterTurns()
    {
        CombatController.Instance.TurnCount = 1;

        foreach (var playerMonster in CombatController.Instance.PlayerMonsters)
        {
            playerMonster.ModifyMana(playerMonster.CurrentStats.manaRegeneration, false, true);
            playerMonster.StartCombatRound();
        }

        CombatController.Instance.TriggerUpkeepEffects(CombatController.Instance.PlayerMonsters);
    }

    void ShieldEnemies()
    {
        foreach (var enemy in CombatController.Instance.Enemies)
        {
            // Adds a shield worth a quarter of maximum health, rounded, so an enemy with 100
            // health gets 25. The first player monster is passed in, so this needs at least one
            // player monster.
            enemy.AddShield(CombatController.Instance.PlayerMonsters[0], Mathf.RoundToInt(enemy.MaxHealth * 0.25f));
        }
    }

    void DamageOwnMonsters()
    {
        foreach (var playerMonster in CombatController.Instance.PlayerMonsters)
        {
            // Deals 40% of maximum health, rounded: a monster with 120 health takes 48.
            playerMonster.Hit(Mathf.RoundToInt(playerMonster.MaxHealth * 0.4f), false, EElement.Neutral, EElement.Neutral, 0.2f, true, true, false);
            playerMonster.CheckDeath();
        }

        // The command menu is closed only when CheckEndCombat reports that combat ended.
        if (CombatController.Instance.CheckEndCombat())
            CombatUIController.Instance.Menu.Close();
    }
	
	// MENU STUFF

	protected void OnSelectionCancelled()
	{
		Close();
	}
}
