/*
 * Lists every inventory category in one MenuList and shows a tooltip for the hovered item.
 * Selecting an item locks the list. An egg opens a hatch prompt: confirming adds the monster, asks
 * for a name and then removes the egg. A consumable either opens the monster selector or is used
 * at once. After an item is consumed the list is rebuilt, and the cursor stays on the same item or
 * moves to a valid entry if the stack is gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryMenu : MonoBehaviour
{
	public InventoryItem CurrentSelectedItem { get; protected set; }

	public tk2dTiledSprite Header;
	public tk2dSlicedSprite Background;
	public ItemTooltip ItemTooltip;
	public MenuList MenuList;
	public Vector2 BorderSize;


	private void Start()
	{
		gameObject.SetActive(false);
	}
	private void Awake()
	{
		// Handlers are attached in Awake, which runs before Start deactivates the object.
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		MenuList.OnItemSelected = OnItemSelected;
	}
	public void Open()
	{
		UIController.Instance.ShadeLayer.Show(gameObject);
		FillItems();
		MenuList.Open(true);
	}
	protected void FillItems()
	{
		MenuList.Clear();

		// Categories are listed in this order, from eggs first to equipment last.
		AddItemList(PlayerController.Instance.Inventory.Eggs);
		AddItemList(PlayerController.Instance.Inventory.Consumables);
		AddItemList(PlayerController.Instance.Inventory.CombatConsumables);
		AddItemList(PlayerController.Instance.Inventory.CraftMaterials);
		AddItemList(PlayerController.Instance.Inventory.Catalysts);
		AddItemList(PlayerController.Instance.Inventory.Keys);
		AddItemList(PlayerController.Instance.Inventory.Uniques);
        AddItemList(PlayerController.Instance.Inventory.Equipment);

        // The background covers the list plus BorderSize, and the header is 6 units narrower than
        // the background.
        Background.dimensions = MenuList.TotalSize + BorderSize;
		Header.dimensions = new Vector2(Background.dimensions.x - 6, Header.dimensions.y);
	}
	protected void AddItemList(List<InventoryItem> itemList)
	{
		foreach (InventoryItem item in itemList)
		{
			var menuItem = MenuList.AddDisplayable(item);
			Utils.AdjustInventoryText(menuItem, item);
            // Items that cannot be used from the inventory are shown disabled.
            menuItem.SetDisabled(!item.Item.CanUseInInventory());
		}
	}
	public void Close()
	{
		UIController.Instance.ShadeLayer.Hide(gameObject);
		MenuList.Close();
		ItemTooltip.Close();
		ItemTooltip.gameObject.SetActive(false);
		UIController.Instance.IngameMenu.ReturnFromSubmenu();
	}
	protected void OnSelectionCancelled()
	{
		Close();
	}
	protected void OnItemHovered(MenuListItem item)
	{
		// Using up the last item leaves nothing selected: the tooltip just closes.
		if (item == null)
		{
			ItemTooltip.Close();
			return;
		}
		ItemTooltip.Open(((InventoryItem)item.Displayable).Item, ((InventoryItem)item.Displayable).Variation);
	}
	protected void OnItemSelected(MenuListItem item)
	{
		CurrentSelectedItem = (InventoryItem)item.Displayable;
		MenuList.SetLocked(true);
		if (CurrentSelectedItem.Item is Egg)
		{
			Egg egg = (Egg)CurrentSelectedItem.Item;
			Monster m = egg.Monster.GetComponent<Monster>();
			string title = string.Format(Utils.LOCA("Hatch {0} Egg?", ELoca.UI), m.GetName());
			string message = string.Format(Utils.LOCA("Hatch Egg to receive a {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(m.GetName()));

			// Variation 1 chooses the light-shifted texts and 2 the dark-shifted texts. Any other
			// value keeps the plain texts. The value is also cast to EShift for the prompt.
			if (CurrentSelectedItem.Variation == 1)
			{
				title = string.Format(Utils.LOCA("Hatch light-shifted {0} Egg?", ELoca.UI), m.GetName());
				message = string.Format(Utils.LOCA("Hatch Egg to receive a light-shifted {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(m.GetName()));
			}
			else if (CurrentSelectedItem.Variation == 2)
			{
				title = string.Format(Utils.LOCA("Hatch dark-shifted {0} Egg?", ELoca.UI), m.GetName());
				message = string.Format(Utils.LOCA("Hatch Egg to receive a dark-shifted {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(m.GetName()));
			}
			// Cancelling the prompt calls ReturnFromSubmenu, which unlocks the list.
			PopupController.Instance.ShowHatchRequest(
				title,
				message,
				OnConfirmHatch, ReturnFromSubmenu, m, (EShift)CurrentSelectedItem.Variation);
		}
		else if (CurrentSelectedItem.Item is Consumable)
		{
			if(CurrentSelectedItem.Consumable.NeedsTarget)
			{
				IngameMenuController.Instance.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectItemTarget);
			}
			else
			{
				CurrentSelectedItem.Consumable.Use();
			}
		}
	}
	public void QuitConsumableAction()
	{
		// The item is read before FillItems rebuilds the menu entries.
		InventoryItem item = (InventoryItem)MenuList.CurrentSelected.Displayable;
		FillItems();
		MenuList.UpdateItemPositions(false);
		ReturnFromSubmenu();
		ItemConsumed(item);
	}
	protected void OnConfirmHatch()
	{
		InventoryItem item = (InventoryItem)MenuList.CurrentSelected.Displayable;
		// The monster is added before naming, so RecentlyAddedMonster holds it both when the name
		// menu opens and when OnConfirmName names it.
		PlayerController.Instance.Monsters.AddMonsterByPrefab(item.Egg.Monster, (EShift)item.Variation);
		UIController.Instance.NameMenu.Open(Utils.LOCA("Name Monster", ELoca.UI), PlayerController.Instance.Monsters.RecentlyAddedMonster.GetName(), OnConfirmName);
	}
	protected void OnConfirmName(string name)
	{
		PlayerController.Instance.Monsters.RecentlyAddedMonster.NameMonster(name);

		InventoryItem item = (InventoryItem)MenuList.CurrentSelected.Displayable;
		// One egg of the matching variation is removed only after the name is confirmed.
		PlayerController.Instance.Inventory.RemoveItem(item.Item, 1, item.Variation);

		FillItems();
		MenuList.UpdateItemPositions(false);
		ReturnFromSubmenu();
		ItemConsumed(item);
	}
	private void ItemConsumed(InventoryItem inventoryItem)
	{
		// At zero quantity the item's entry is gone after the rebuild, so the list picks a valid
		// selection. Otherwise the cursor returns to the same item. The hover is then replayed so
		// the tooltip matches the selection, or closes if nothing is selected.
		if (inventoryItem.Quantity == 0)
		{
			MenuList.ValidateCurrentSelected();
		}
		else
		{
			MenuList.SelectDisplayable(inventoryItem, false);
		}

		OnItemHovered(MenuList.CurrentSelected);
	}
	public void ReturnFromSubmenu()
	{
		MenuList.SetLocked(false);
	}
}
