/*
 * Lists equipment that can be upgraded and performs the upgrade. Equipped items of active then
 * inactive monsters come first, then inventory items, each disabled while materials are short.
 * Hovering shows the current and upgraded tooltips plus an owned-over-needed material list.
 * Selecting locks the list and asks for confirmation through MultiChoicePopup; on Ok,
 * ConfirmedUpgradePopup upgrades the item, removes the materials and rebuilds.
 */
using UnityEngine;
public class UpgradeMenu : MonoBehaviour
{
	public MenuList ItemList;
	public MenuList MaterialList;
	public ItemTooltip ItemTooltip;
	public ItemTooltip UpgradeTooltip;
	public tk2dSlicedSprite Background;
	public tk2dTiledSprite Header;
	public tk2dSlicedSprite MaterialBackground;
	public tk2dTiledSprite MaterialHeader;
	public GameObject ArrowContainer;

	private void Awake ()
	{
		// Handlers are set in Awake, before Start hides the object.
		ItemList.OnItemHovered = new MenuList.ItemHoveredFunction(OnItemHovered);
		ItemList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(Close);
		ItemList.OnItemSelected = new MenuList.ItemSelectedFunction(OnItemSelected);
	}
	
	private void Start ()
	{
		base.gameObject.SetActive(false);
	}
	
	public void Open()
	{
		UpdateMenuList();
		ItemList.Open(true, 0f);
		MaterialList.OpeningAnim.Open(true);
		base.gameObject.SetActive(true);
		GameStateManager.Instance.StartCinematic(this, false);
	}
	
	private void UpdateMenuList()
	{
		ItemList.Clear();
		foreach (Monster current in PlayerController.Instance.Monsters.Active)
		{
			DisplayMonsterEquipment(current);
		}
		foreach (Monster current2 in PlayerController.Instance.Monsters.Inactive)
		{
			DisplayMonsterEquipment(current2);
		}
		foreach (InventoryItem current3 in PlayerController.Instance.Inventory.Equipment)
		{
			// Only equipment with an upgrade target and at least one material is listed.
			if (current3.Equipment.UpgradesTo != null && current3.Equipment.UpgradeMaterials.Count > 0)
			{
				MenuListItem menuListItem = ItemList.AddDisplayable(current3, -1, -1);
				// Inventory entries have no owner, which hides the portrait, and show InfoText.
				// Equipped entries do the reverse.
				menuListItem.GetComponent<UpgradeMenuItem>().SetOwner(null);
				menuListItem.InfoText.gameObject.SetActive(true);
				UpdateMenuItemAvailability(current3.Equipment, menuListItem);
			}
		}
		Background.dimensions = new UnityEngine.Vector2(ItemList.TotalSize.x + 10f, Background.dimensions.y);
		Header.dimensions = new UnityEngine.Vector2(Background.dimensions.x - 6f, Header.dimensions.y);
	}
	
	/// <summary>
	/// Disables the entry as soon as any one material is short and enables it only when all are
	/// met. For example, needing 3 ore with 2 owned disables it.
	/// </summary>
	protected void UpdateMenuItemAvailability(Equipment equipment, MenuListItem menuItem)
	{
		foreach (ItemQuantity current in equipment.UpgradeMaterials)
		{
			if (PlayerController.Instance.Inventory.GetItemQuantity(current.Item.GetComponent<BaseItem>()) < current.Quantity)
			{
				menuItem.SetDisabled(true);
				return;
			}
		}
		menuItem.SetDisabled(false);
	}
	
	public void Close()
	{
		ItemList.Close(true, false);
		GameStateManager.Instance.EndCinematic(this);
		ItemTooltip.Close();
		UpgradeTooltip.Close();
		MaterialList.OpeningAnim.Close(false);
	}
	
	/// <summary>
	/// Checks the two weapon and four accessory slots. DisplayEquipment skips empty slots.
	/// </summary>
	protected void DisplayMonsterEquipment(Monster monster)
	{
		DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon));
		DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Weapon2));
		DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie1));
		DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie2));
		DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie3));
		DisplayEquipment(monster, monster.Equipment.GetEquipment(EquipmentManager.EquipmentSlot.Accessorie4));
	}
	
	protected void DisplayEquipment(Monster monster, Equipment equipment)
	{
		if (equipment != null && equipment.UpgradesTo != null && equipment.UpgradeMaterials.Count > 0)
		{
			MenuListItem menuListItem = ItemList.AddDisplayable(equipment, -1, -1);
			menuListItem.GetComponent<UpgradeMenuItem>().SetOwner(monster);
			menuListItem.InfoText.gameObject.SetActive(false);
			UpdateMenuItemAvailability(equipment, menuListItem);
		}
	}
	
	protected void OnItemSelected(MenuListItem menuItem)
	{
		ItemList.SetLocked(true);
		// The popup reports the chosen index to ConfirmedUpgradePopup, where 0 means Ok.
		MultiChoicePopup.Instance.Open(true, new MultiChoicePopup.ConfirmDelegate(ConfirmedUpgradePopup), Utils.LOCA("Upgrade?", ELoca.UI), new[]
		{
			Utils.LOCA("Ok", ELoca.UI),
			Utils.LOCA("Cancel", ELoca.UI)
		});
	}
	
	protected void ConfirmedUpgradePopup(int index)
	{
		// Unlocks the list whatever was chosen.
		ItemList.SetLocked(false);
		if (index == 0)
		{
			MenuListItem currentSelected = ItemList.CurrentSelected;
			// Equipped entries hold an Equipment and inventory entries hold an InventoryItem. The
			// owning monster comes from the entry's UpgradeMenuItem.
			Equipment equipment = currentSelected.Displayable as Equipment;
			InventoryItem inventoryItem = currentSelected.Displayable as InventoryItem;
			if (equipment != null)
			{
				Monster monster = currentSelected.GetComponent<UpgradeMenuItem>().Monster;
				monster.Equipment.UpgradeEquipment(equipment);
			}
			else
			{
				equipment = inventoryItem.Equipment;
				// An inventory upgrade swaps one item for the Equipment on its UpgradesTo object.
				PlayerController.Instance.Inventory.RemoveItem(inventoryItem.Item, 1, 0);
				PlayerController.Instance.Inventory.AddItem(inventoryItem.Equipment.UpgradesTo.GetComponent<Equipment>(), 1, 0);
			}
			// The material cost is read from the pre-upgrade equipment held in this variable.
			foreach (ItemQuantity current in equipment.UpgradeMaterials)
			{
				PlayerController.Instance.Inventory.RemoveItem(current.Item.GetComponent<BaseItem>(), current.Quantity, 0);
			}
			UpdateMenuList();
			ItemList.UpdateItemPositions(false);
			ItemList.ValidateCurrentSelected();
			OnItemHovered(ItemList.CurrentSelected);
		}
	}
	
	protected void OnItemHovered(MenuListItem menuItem)
	{
		InventoryItem inventoryItem = menuItem.Displayable as InventoryItem;
		Equipment equipment = menuItem.Displayable as Equipment;
		if (inventoryItem != null)
		{
			equipment = inventoryItem.Equipment;
		}
		if (equipment != null)
		{
			ItemTooltip.Open(equipment, 0);
			UpgradeTooltip.Open(equipment.UpgradesTo.GetComponent<Equipment>(), 0);
			// The arrows sit at y 24 when the tooltip has weapon text or a line break after its
			// first character, and at y 30 otherwise.
			if (ItemTooltip.DescriptionWeapon.text != string.Empty || ItemTooltip.Description.text.IndexOf("\n") > 0)
			{
				ArrowContainer.transform.localPosition = Utils.VectorChangeY(ArrowContainer.transform.localPosition, 24f);
			}
			else
			{
				ArrowContainer.transform.localPosition = Utils.VectorChangeY(ArrowContainer.transform.localPosition, 30f);
			}
		}
		MaterialList.Clear();
		foreach (ItemQuantity current in equipment.UpgradeMaterials)
		{
			MenuListItem menuListItem = MaterialList.AddDisplayable(current.Item.GetComponent<BaseItem>(), -1, -1);
			menuListItem.InfoText.gameObject.SetActive(true);
			int itemQuantity = PlayerController.Instance.Inventory.GetItemQuantity(current.Item.GetComponent<BaseItem>());
			// Shows owned/needed, for example "2/3", with the owned count in red when short.
			if (itemQuantity >= current.Quantity)
			{
				menuListItem.InfoText.text = string.Concat(new object[]
				{
					itemQuantity,
					"/",
					current.Quantity
				});
			}
			else
			{
				menuListItem.InfoText.text = GameDefines.FormatTextAsRed(itemQuantity.ToString()) + "/" + current.Quantity;
			}
		}
		// Resizes the material background and header to the rebuilt list before positioning its
		// items.
		Utils.AdjustSizeToMenu(this.MaterialList, this.MaterialBackground, this.MaterialHeader);
		this.MaterialList.UpdateItemPositions(false);
	}
}
