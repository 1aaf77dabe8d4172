/*
 * Opens and closes the in-game menu as a whole. OpenMenu switches the game to the IngameMenu
 * state, shows the shade layer and opens the base menu and the summary together; CloseMenu goes
 * back to Exploring. Submenus call ReturnFromSubmenu when they finish.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameMenuController : MonoBehaviour
{
	public IngameBaseMenu BaseMenu;
	public IngameMenuSummary Summary;
	public EquipmentMenu Equipment;
	public SkillMenu Skills;
	public InventoryMenu Inventory;
	public MapMenu Map;
	public GameObject MainMenuRoot;
	public MonsterJournal MonsterJournal;
	public MonsterSelector MonsterSelector;
	public MonsterShiftMenu ShiftSelector;

    public static IngameMenuController Instance { get { return UIController.Instance.IngameMenu; } }

    public void OpenMenu()
	{
		GameController.Instance.GameState.SetState(GameStateManager.GameStates.IngameMenu);
		UIController.Instance.AreaTitle.Hide();
		UIController.Instance.ShadeLayer.Show(gameObject);
		BaseMenu.Open();
		Summary.Open();
		UIController.Instance.Minimap.Hide(true);
		
	}
	public void CloseMenu()
	{
		GameController.Instance.GameState.SetState(GameStateManager.GameStates.Exploring);
		UIController.Instance.ShadeLayer.Hide(gameObject);
		Summary.Close();
		UIController.Instance.Minimap.Show();
	}
	public void ReturnFromSubmenu()
	{
		Summary.UpdateSummaries();
		// While a monster selection is in progress the summary list holds input, so it is the one
		// unlocked. Otherwise control goes back to the base list.
		if (Summary.MenuList.IsSelecting)
		{
			Summary.MenuList.SetLocked(false);
		}
		else
		{
			BaseMenu.MenuList.SetLocked(false);
		}
	}
	private void Awake()
	{
		// Each menu object is switched on here so its own Awake and Start run. The base menu,
		// summary and inventory then hide themselves again in Start.
		MainMenuRoot.gameObject.SetActive(true);
		BaseMenu.gameObject.SetActive(true);
		Summary.gameObject.SetActive(true);
		Equipment.gameObject.SetActive(true);
		Map.gameObject.SetActive(true);
		Inventory.gameObject.SetActive(true);
		Skills.gameObject.SetActive(true);
		MonsterSelector.gameObject.SetActive(true);
		MonsterJournal.gameObject.SetActive(true);
		ShiftSelector.gameObject.SetActive(true);
	}
}
