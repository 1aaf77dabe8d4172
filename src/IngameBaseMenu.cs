/*
 * Root list of the in-game menu. Selecting an entry locks this list and opens a submenu.
 * Equipment, Skills and Party first run a monster selection in the summary panel, which reports
 * back through MonsterSelected or MonsterSelectionCancelled. Quit saves the game, fades to black
 * and, after half a second, unloads the scene and loads the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IngameBaseMenu : MonoBehaviour
{
	public MenuListItem MenuItemInventory;
	public MenuListItem MenuItemEquipment;
	public MenuListItem MenuItemSkills;
	public MenuListItem MenuItemParty;
	public MenuListItem MenuItemMonsterJournal;
	public MenuListItem MenuItemMap;
	public MenuListItem MenuItemOptions;
	public MenuListItem MenuItemQuit;

	public MenuList MenuList;

	public void Open()
	{
		gameObject.SetActive(true);
		// The idle animation is only forced while the physics object reports a collision below, so
		// a player in the air keeps the current animation.
		if (PlayerController.Instance.Physics.PhysObject.Collisions.below)
		{
			PlayerController.Instance.Animator.Play("idle");
		}
		// The journal entry stays disabled until the "enableMonsterJournal" progress flag is set.
		MenuItemMonsterJournal.SetDisabled(!ProgressManager.Instance.GetBool("enableMonsterJournal"));
		MenuList.Open(true);
		// These are plain assignments, so reopening replaces the handlers instead of stacking
		// them.
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		MenuList.OnItemSelected = OnItemSelected;
	}
	public void MonsterSelectionCancelled()
	{
		MenuList.SetLocked(false);
	}
	public void MonsterSelected(Monster monster)
	{
		// Only Equipment and Skills open a submenu for the chosen monster. For any other current
		// entry this method does nothing, because the summary handles Party swaps itself.
		if (MenuList.CurrentSelected == MenuItemEquipment)
		{
			UIController.Instance.IngameMenu.Equipment.Open(monster);
		}
		else if (MenuList.CurrentSelected == MenuItemSkills)
		{
			UIController.Instance.IngameMenu.Skills.Open(monster);
		}
	}
	protected void Start()
	{
		MenuList.AddMenuItem(MenuItemInventory);
		MenuList.AddMenuItem(MenuItemEquipment);
		MenuList.AddMenuItem(MenuItemSkills);
		MenuList.AddMenuItem(MenuItemParty);
		MenuList.AddMenuItem(MenuItemMonsterJournal);
		MenuList.AddMenuItem(MenuItemMap);
		MenuList.AddMenuItem(MenuItemOptions);
		MenuList.AddMenuItem(MenuItemQuit);

		// The entries are registered once here, and the menu then stays hidden until Open is
		// called.
		gameObject.SetActive(false);
	}
	protected void OnItemSelected(MenuListItem item)
	{
		if (MenuList.CurrentSelected == MenuItemInventory)
		{
			MenuList.SetLocked(true);
			UIController.Instance.IngameMenu.Inventory.Open();
		}
		else if (item == MenuItemQuit)
		{
			SaveGameManager.Instance.SaveGame();

			// Closing sets the Exploring state through CloseMenu. The ChangingScene state set
			// right after replaces it while the fade runs.
			OnSelectionCancelled();
			OverlayController.Instance.StartFadeOut(Color.black, 0.5f);
			GameStateManager.Instance.SetState(GameStateManager.GameStates.ChangingScene);
			// The 0.5 s delay matches the fade length, so the scene switch happens once the screen
			// is black.
			Timer.StartTimer(gameObject, 0.5f, GoBackToMainMenu);
		}
		else if (item == MenuItemEquipment || item == MenuItemSkills || item == MenuItemParty)
		{
			MenuList.SetLocked(true);
			UIController.Instance.IngameMenu.Summary.StartMonsterSelection();
		}
		else if (item == MenuItemMap)
		{
			MenuList.SetLocked(true);
			UIController.Instance.IngameMenu.Map.Open(MapMenu.EOpenType.IngameMenu);
		}
		else if (item == MenuItemOptions)
		{
			MenuList.SetLocked(true);
			UIController.Instance.OptionsMenu.Open(true);
		}
		else if (item == MenuItemMonsterJournal)
		{
			MenuList.SetLocked(true);
			UIController.Instance.IngameMenu.MonsterJournal.Open();
		}
	}
	public void Close()
	{
		UIController.Instance.IngameMenu.CloseMenu();
		MenuList.Close();
	}
	protected void OnSelectionCancelled()
	{
		Close();
	}
	private void GoBackToMainMenu()
	{
		GameController.Instance.UnloadCurrentScene();

		GameController.Instance.ChangeType = GameController.SceneChangeType.ToMainMenu;
		PlayerController.Instance.Follower.SetVisible(false);
		GameController.Instance.ClearPlayerData();
		SceneManager.LoadScene("MainMenu", LoadSceneMode.Additive);
		// The player is moved back to the origin after the main menu load has been requested.
		PlayerController.Instance.Physics.SetPlayerPosition(Vector3.zero, true, 0);
	}
}
