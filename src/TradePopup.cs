/*
 * Asks how many of an item to buy or sell and applies the trade. Open sets the item, mode and
 * limit and resets the quantity to 1. While the popup's list is selecting, Update blinks the
 * arrows and steps the quantity with Left and Right, wrapping between 1 and the limit. Confirm or
 * cancel plays a sound and closes, which reports back to TradeMenu.TradePopupClosed.
 */
using System.Collections.Generic;
using UnityEngine;
public class TradePopup : MonoBehaviour
{
	public MenuList MenuList;
	public MenuListItem ConfirmItem;
	public MenuListItem CancelItem;
	public tk2dTextMesh QuantityText;
	public tk2dTextMesh TotalPrice;
	public tk2dSprite Icon;
	public tk2dTextMesh ItemName;
	public List<tk2dSprite> Arrows;
	protected BaseItem Item;
	protected int Quantity;
	protected bool Sell;
	protected float dTimeAcc;
	protected int maxQuantity;

	void Start ()
	{
		base.gameObject.SetActive(false);
		// Handlers are assigned with =, replacing any earlier ones. Confirm and cancel are added
		// once here.
		this.MenuList.OnItemSelected = new MenuList.ItemSelectedFunction(this.OnItemSelected);
		this.MenuList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(this.OnSelectionCancelled);
		this.MenuList.AddMenuItem(this.ConfirmItem, -1);
		this.MenuList.AddMenuItem(this.CancelItem, -1);
	}
	
	void Update ()
	{
		// Input and arrow blinking run only while the list is taking selection.
		if (!this.MenuList.IsSelecting)
		{
			return;
		}
		this.dTimeAcc += Time.deltaTime;
		foreach (tk2dSprite current in this.Arrows)
		{
			// (int)(dTimeAcc * 4) % 2 flips every 0.25 seconds between the two greys.
			current.color = (((int)(this.dTimeAcc * 4f) % 2 != 0) ? new Color(0.35f, 0.35f, 0.35f) : Color.gray);
		}
		if (InputController.Instance.GetKeyDownContinuous(EInputType.Left))
		{
			this.Quantity--;
			// Stepping left from 1 wraps to maxQuantity.
			if (this.Quantity == 0)
			{
				this.Quantity = this.maxQuantity;
			}
			this.SetQuantity();
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1f, 1f);
		}
		else if (InputController.Instance.GetKeyDownContinuous(EInputType.Right))
		{
			this.Quantity++;
			// Stepping right past maxQuantity wraps to 1.
			if (this.Quantity > this.maxQuantity)
			{
				this.Quantity = 1;
			}
			this.SetQuantity();
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1f, 1f);
		}
	}
	
	public void Open(BaseItem item, bool sell, int maxQuantity)
	{
		this.maxQuantity = maxQuantity;
		this.Item = item;
		this.Sell = sell;
		this.MenuList.Open(true, 0f);
		this.Quantity = 1;
		this.SetQuantity();
		this.ConfirmItem.Text.text = ((!sell) ? Utils.LOCA("Buy", ELoca.UI) : Utils.LOCA("Sell", ELoca.UI));
		this.Icon.SetSprite(item.GetIcon());
		this.ItemName.text = item.GetName();
	}
	
	public void Close()
	{
		this.MenuList.Close(true, false);
		UIController.Instance.TradeMenu.TradePopupClosed();
	}
	
	private void SetQuantity()
	{
		this.QuantityText.text = "x " + this.Quantity;
		this.TotalPrice.text = "= " + this.GetItemPrice().ToString() + GameDefines.FormatTextAsGold("G");
	}
	
	/// <summary>
	/// Selling pays half, rounded to the nearest integer. Buying 3 at 40 costs 120; selling 3 at 25
	/// gives 37.5, which rounds to 38.
	/// </summary>
	private int GetItemPrice()
	{
		float priceFactor = (!this.Sell) ? 1f : 0.5f;
		return Mathf.RoundToInt(priceFactor * this.Item.Price * this.Quantity);
	}
	
	private void OnItemSelected(MenuListItem menuItem)
	{
		if (menuItem == this.ConfirmItem)
		{
			// Gold changes first, then the quantity is removed from or added to the inventory.
			if (this.Sell)
			{
				PlayerController.Instance.Gold += this.GetItemPrice();
				PlayerController.Instance.Inventory.RemoveItem(this.Item, this.Quantity, 0);
			}
			else
			{
				PlayerController.Instance.Gold -= this.GetItemPrice();
				PlayerController.Instance.Inventory.AddItem(this.Item, this.Quantity, 0);
			}
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXBuySell, 0.7f, 1f);
		}
		else
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel, 1f, 1f);
		}
		this.Close();
	}
	
	private void OnSelectionCancelled()
	{
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel, 1f, 1f);
		this.Close();
	}
}
