/*
 * Lists the player's catalyst items so one can be chosen for evolving. Choosing one locks the
 * list, stores its catalyst in CurrentCatalyst and opens the monster selector;
 * ReturnFromMonsterSelection unlocks the list again. Cancelling closes the menu and ends the
 * cinematic state that Open started.
 */
using UnityEngine;

public class EvolveMenu : MonoBehaviour
{

	public MenuList MenuList;

	public tk2dTiledSprite Header;
	public tk2dSlicedSprite Background;

	public Catalyst CurrentCatalyst { get; protected set; }

	protected bool sell;
	protected GameObject trader;

	private void Start()
	{
		gameObject.SetActive(false);

		// Handlers are attached with +=, so they stack on top of any handlers already on the
		// list's events.
		MenuList.OnItemSelected += OnItemSelected;
		MenuList.OnSelectionCancelled += OnSelectionCancelled;
	}
	public void Open()
	{
		UpdateMenuList();
		MenuList.Open(true);
		gameObject.SetActive(true);
		GameStateManager.Instance.StartCinematic(this, false);
		UIController.Instance.Minimap.Hide(true);
	}
	private void UpdateMenuList()
	{
		MenuList.Clear();
		foreach (InventoryItem item in PlayerController.Instance.Inventory.Catalysts)
		{
			MenuList.AddDisplayable(item);
		}
		// The background is sized to the list's total width plus 10 units, and the header is 6
		// units narrower than the background, so both follow the widest catalyst entry.
		Background.dimensions = new Vector2(MenuList.TotalSize.x + 10, Background.dimensions.y);
		Header.dimensions = new Vector2(Background.dimensions.x - 6, Header.dimensions.y);
	}
	public void Close()
	{
		MenuList.Close(true, false);
		GameStateManager.Instance.EndCinematic(this);
		UIController.Instance.Minimap.Show();
	}
	protected void OnItemSelected(MenuListItem menuItem)
	{
		MenuList.SetLocked(true);

		InventoryItem item = menuItem.Displayable as InventoryItem;
		CurrentCatalyst = item.Catalyst;

		IngameMenuController.Instance.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectEvolveTarget);
	}
	public void ReturnFromMonsterSelection()
	{
		MenuList.SetLocked(false);
	}
	protected void OnSelectionCancelled()
	{
		Close();
	}
}
