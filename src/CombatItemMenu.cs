using UnityEngine;

/// <summary>
/// Combat list of the player's combat consumables. Picking one targets its effect action like a
/// skill; a retreat item asks to leave the combat instead.
/// </summary>
public class CombatItemMenu : MonoBehaviour
{
	public tk2dTiledSprite Header = null;
	public tk2dSlicedSprite Background = null;
	public MenuList MenuList = null;
	public Vector2 BorderSize = default(Vector2);

	public bool IsOpen
	{
		get;
		protected set;
	}

	protected Vector3 originalPos;

	protected void Awake()
	{
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
	}

	protected void Start()
	{
		// Read here rather than in Awake, once the list has set up its root element.
		originalPos = MenuList.RootElement.transform.localPosition;
		gameObject.SetActive(false);
	}

	public void Open()
	{
		IsOpen = true;
		gameObject.SetActive(true);

		MenuList.Clear();
		foreach (InventoryItem item in PlayerController.Instance.Inventory.CombatConsumables)
		{
			MenuListItem menuItem = MenuList.AddDisplayable(item, -1, -1);
			Utils.AdjustInventoryText(menuItem, item);
			// Retreating is only possible from normal encounters, as on the start menu.
			menuItem.SetDisabled(item.CombatConsumable.RetreatItem && !CombatController.Instance.CurrentEncounter.IsNormalEncounter);
		}
		if (MenuList.DisplayableItemCount == 0)
		{
			MenuList.AddTextItem(Utils.LOCA("No items", ELoca.UI)).SetDisabled(true);
		}

		MenuList.Open(true);

		// update the background size and menu position
		Background.dimensions = MenuList.CurrentSize + BorderSize;
		// Moves the list down 9 units for each row fewer than a full column.
		MenuList.RootElement.transform.localPosition = originalPos + Vector3.down * Mathf.Max(MenuList.MaxItemsPerList - MenuList.DisplayableItemCount, 0) * 9;

		// update the header
		Header.dimensions = new Vector2(Background.dimensions.x - 6, Header.dimensions.y);
		Header.transform.localPosition = Utils.VectorChangeY(Header.transform.localPosition, MenuList.CurrentSize.y / 2 + 2);
	}

	public void Close()
	{
		IsOpen = false;
		MenuList.Close(true, false);
		CombatUIController.Instance.ItemTooltip.Close();
		CombatController.Instance.PreviewAction(null);
	}

	protected void OnItemHovered(MenuListItem item)
	{
		InventoryItem inventoryItem = item.Displayable as InventoryItem;
		if (inventoryItem == null)
		{
			CombatUIController.Instance.ItemTooltip.Close();
			return;
		}
		CombatUIController.Instance.ItemTooltip.Open(inventoryItem.Item, inventoryItem.Variation);
		if (!inventoryItem.CombatConsumable.RetreatItem)
		{
			CombatController.Instance.PreviewAction(inventoryItem.CombatConsumable.EffectAction.GetComponent<BaseAction>());
		}
		else
		{
			CombatController.Instance.PreviewAction(null);
		}
	}

	protected void OnItemSelected(MenuListItem item)
	{
		InventoryItem inventoryItem = item.Displayable as InventoryItem;
		if (inventoryItem == null)
		{
			return;
		}
		// Locked so no second selection goes through; the combat controller unlocks it when the
		// target selection or the retreat request is cancelled.
		MenuList.SetLocked(true);
		if (inventoryItem.CombatConsumable.RetreatItem)
		{
			CombatController.Instance.RequestRetreat();
		}
		else
		{
			CombatController.Instance.SelectAction(inventoryItem.CombatConsumable.EffectAction.GetComponent<BaseAction>());
		}
	}

	protected void OnSelectionCancelled()
	{
		Close();
		CombatController.Instance.CancelItemSelection();
	}
}
