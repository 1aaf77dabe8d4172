/*
 * Runs the buy or sell screen for a trader. Open records the mode and trader, fills the list,
 * shows the player's gold and starts a cinematic state. Selecting an entry locks the list and
 * opens TradePopup with a quantity limit. When the popup closes it calls TradePopupClosed, which
 * unlocks, rebuilds the list and refreshes gold and the tooltip. Cancelling closes the list and
 * tooltip and ends the cinematic.
 */
using UnityEngine;
public class TradeMenu : MonoBehaviour
{
	public MenuList MenuList;
	public TradePopup TradePopup;
	public ItemTooltip ItemTooltip;
	public tk2dTiledSprite Header;
	public tk2dTextMesh Title;
	public tk2dTextMesh Gold;
	public tk2dSlicedSprite Background;
	protected bool sell;
	protected GameObject trader;

	void Awake ()
	{
		// Activating the popup here lets its Start run, which registers its handlers and hides it
		// again.
		this.TradePopup.gameObject.SetActive(true);
	}
	
	void Start ()
	{
		base.gameObject.SetActive(false);
		// Handlers are added with += after the menu hides itself.
		this.MenuList.OnItemHovered += new MenuList.ItemHoveredFunction(this.OnItemHovered);
		this.MenuList.OnItemSelected += new MenuList.ItemSelectedFunction(this.OnItemSelected);
		this.MenuList.OnSelectionCancelled += new MenuList.SelectionCancelledFunction(this.OnSelectionCancelled);
	}
	
	public void Open(GameObject trader, bool sell)
	{
		this.sell = sell;
		this.trader = trader;
		this.Title.text = ((!sell) ? Utils.LOCA("Buy", ELoca.UI) : Utils.LOCA("Sell", ELoca.UI));
		this.UpdateMenuList();
		this.UpdateGold();
		this.MenuList.Open(true, 0f);
		base.gameObject.SetActive(true);
		GameStateManager.Instance.StartCinematic(this, false);
	}
	
	private void UpdateMenuList()
	{
		this.MenuList.Clear();
		if (this.sell)
		{
			this.FillSellItems(PlayerController.Instance.Inventory.Equipment);
			this.FillSellItems(PlayerController.Instance.Inventory.Consumables);
			this.FillSellItems(PlayerController.Instance.Inventory.CombatConsumables);
			this.FillSellItems(PlayerController.Instance.Inventory.CraftMaterials);
		}
		else
		{
			TradeInventory[] components = this.trader.GetComponents<TradeInventory>();
			// Stock components are read last to first. Any with a RequiredRank above the player's
			// keeper rank are skipped.
			for (int i = components.Length - 1; i >= 0; i--)
			{
				if (components[i].RequiredRank <= PlayerController.Instance.Rank.GetKeeperRank())
				{
					foreach (GameObject current in components[i].TradeItems)
					{
						BaseItem tradeItem = current.GetComponent<BaseItem>();
						MenuListItem menuListItem = this.MenuList.AddDisplayable(tradeItem, -1, -1);
						// An item stays listed but is disabled when its price exceeds the current
						// gold.
						menuListItem.SetDisabled(tradeItem.Price > PlayerController.Instance.Gold);
					}
				}
			}
		}
		// The background is 10 wider than the list and the header 6 narrower than the background.
		this.Background.dimensions = new Vector2(this.MenuList.TotalSize.x + 10f, this.Background.dimensions.y);
		this.Header.dimensions = new Vector2(this.Background.dimensions.x - 6f, this.Header.dimensions.y);
	}
	
	private void FillSellItems(System.Collections.Generic.List<InventoryItem> itemList)
	{
		foreach (InventoryItem current in itemList)
		{
			MenuListItem menuListItem = this.MenuList.AddDisplayable(current, -1, -1);
			// Shows quantity and half the unit price with integer division, for example "x3 - 15G"
			// for a price of 30.
			menuListItem.InfoText.text = string.Concat(new object[]
			{
				"x",
				current.Quantity,
				" - ",
				current.Item.Price / 2,
				GameDefines.FormatTextAsGold("G")
			});
			menuListItem.SetDisabled(false);
		}
	}
	
	public void Close()
	{
		this.MenuList.Close(true, false);
		GameStateManager.Instance.EndCinematic(this);
		this.ItemTooltip.Close();
	}
	
	/// <summary>
	/// Called by TradePopup.Close. The list is rebuilt because quantities and gold may have
	/// changed. The tooltip reopens only if entries remain.
	/// </summary>
	public void TradePopupClosed()
	{
		this.MenuList.SetLocked(false);
		this.UpdateMenuList();
		this.MenuList.UpdateItemPositions(false);
		this.MenuList.ValidateCurrentSelected();
		this.UpdateGold();
		if (this.MenuList.DisplayableItemCount > 0)
		{
			this.OnItemHovered(this.MenuList.CurrentSelected);
		}
		else
		{
			this.ItemTooltip.Close();
		}
	}
	
	protected void OnItemSelected(MenuListItem menuItem)
	{
		this.MenuList.SetLocked(true);
		if (this.sell)
		{
			InventoryItem inventoryItem = (InventoryItem)menuItem.Displayable;
			this.TradePopup.Open(inventoryItem.Item, this.sell, inventoryItem.Quantity);
		}
		else
		{
			BaseItem baseItem = (BaseItem)menuItem.Displayable;
			// The buy limit is the affordable count capped at 99. For example, 250 gold at price
			// 40 gives 6.
			this.TradePopup.Open(baseItem, this.sell, Mathf.Min(99, PlayerController.Instance.Gold / baseItem.Price));
		}
	}
	
	protected void OnItemHovered(MenuListItem menuItem)
	{
		// Buy entries hold a BaseItem and sell entries hold an InventoryItem.
		BaseItem baseItem = menuItem.Displayable as BaseItem;
		if (baseItem == null)
		{
			baseItem = ((InventoryItem)menuItem.Displayable).Item;
		}
		this.ItemTooltip.Open(baseItem, 0);
	}
	
	protected void OnSelectionCancelled()
	{
		this.Close();
	}
	
	protected void UpdateGold()
	{
		this.Gold.text = PlayerController.Instance.Gold.ToString() + GameDefines.FormatTextAsGold("G");
	}
}
