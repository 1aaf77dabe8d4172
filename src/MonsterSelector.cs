using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the player pick one of their monsters: the target of an inventory item, the monster to
/// evolve with the chosen catalyst, a monster to rename, or the monster that follows the player.
/// </summary>
public class MonsterSelector : MonoBehaviour
{
	public enum MonsterSelectType
	{
		SelectItemTarget,
		SelectEvolveTarget,
		SelectRenameTarget,
		SelectFollower
	}

	public MenuList MenuList;
	public tk2dTextMesh Caption;
	public tk2dSlicedSprite Background;
	public tk2dTiledSprite Header;
	public FollowerTooltip FollowerTooltip;

	public MonsterSelectType SelectType { get; protected set; }

	public Monster SelectedMonster { get; protected set; }

	protected GameObject caller;

	private void Awake()
	{
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
	}

	private void Start()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The caller is the object that asked for the monster; renaming hands the pick back to its
	/// MonsterRenamerNPC.
	/// </summary>
	public void Open(MonsterSelectType selectType, GameObject caller = null)
	{
		SelectType = selectType;
		this.caller = caller;
		SelectedMonster = null;

		gameObject.SetActive(true);
		GameStateManager.Instance.StartCinematic(this);
		UIController.Instance.ShadeLayer.Show(gameObject);
		if (FollowerTooltip != null)
		{
			FollowerTooltip.gameObject.SetActive(false);
		}

		if (Caption != null)
		{
			Caption.text = GetCaption();
		}

		MenuList.Clear();
		foreach (Monster monster in GetMonsters())
		{
			MenuListItem item = MenuList.AddDisplayable(monster, -1, -1);
			bool selectable = CanBeSelected(monster);
			item.SetDisabled(!selectable);
			if (item.InfoText != null)
			{
				item.InfoText.text = "Lvl " + monster.Level;
				item.InfoText.gameObject.SetActive(true);
			}
			MonsterSelectorView view = item.GetComponent<MonsterSelectorView>();
			if (view != null)
			{
				view.ShowMonster(monster);
				view.SetDisabled(!selectable);
			}
		}

		if (Background != null && Header != null)
		{
			Utils.AdjustSizeToMenu(MenuList, Background, Header);
		}
		MenuList.Open(true);
	}

	/// <summary>
	/// Finishes an item use on the selected monster: applies the item unless the caller already
	/// did (the shift menu does), removes one of it and returns to the inventory.
	/// </summary>
	public void ConfirmUseConsumable(bool useItem)
	{
		InventoryMenu inventoryMenu = UIController.Instance.IngameMenu.Inventory;
		InventoryItem item = inventoryMenu.CurrentSelectedItem;
		if (useItem)
		{
			item.Consumable.Use(SelectedMonster);
		}
		PlayerController.Instance.Inventory.RemoveItem(item.Item, 1, item.Variation);
		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);

		Close();
		inventoryMenu.QuitConsumableAction();
	}

	/// <summary>
	/// The item was not used after all; the player picks again.
	/// </summary>
	public void CancelUseConsumable()
	{
		MenuList.SetLocked(false);
	}

	protected void Close()
	{
		MenuList.Close(false);
		foreach (List<MenuListItem> list in MenuList.Lists)
		{
			foreach (MenuListItem item in list)
			{
				MonsterSelectorView view = item.GetComponent<MonsterSelectorView>();
				if (view != null && view.Monster != null)
				{
					view.ShowMonster(null);
				}
			}
		}
		if (FollowerTooltip != null)
		{
			FollowerTooltip.Close();
			FollowerTooltip.gameObject.SetActive(false);
		}
		UIController.Instance.ShadeLayer.Hide(gameObject);
		gameObject.SetActive(false);
		GameStateManager.Instance.EndCinematic(this);
	}

	protected List<Monster> GetMonsters()
	{
		// Only the party can follow the player; the other selections include the reserve.
		List<Monster> monsters = new List<Monster>(PlayerController.Instance.Monsters.Active);
		if (SelectType != MonsterSelectType.SelectFollower)
		{
			monsters.AddRange(PlayerController.Instance.Monsters.Inactive);
		}
		return monsters;
	}

	protected bool CanBeSelected(Monster monster)
	{
		switch (SelectType)
		{
		case MonsterSelectType.SelectItemTarget:
			return UIController.Instance.IngameMenu.Inventory.CurrentSelectedItem.Consumable.CanBeUsedOnMonster(monster);
		case MonsterSelectType.SelectEvolveTarget:
			// Only monsters of the catalyst's base species can evolve with it.
			Catalyst catalyst = UIController.Instance.EvolveMenu.CurrentCatalyst;
			return catalyst.BaseMonster != null && catalyst.BaseMonster.GetComponent<Monster>().ID == monster.ID;
		default:
			return true;
		}
	}

	protected string GetCaption()
	{
		switch (SelectType)
		{
		case MonsterSelectType.SelectItemTarget:
			return string.Format(Utils.LOCA("Use {0} on", ELoca.UI), UIController.Instance.IngameMenu.Inventory.CurrentSelectedItem.GetName());
		case MonsterSelectType.SelectEvolveTarget:
			return Utils.LOCA("Select Monster to evolve", ELoca.UI);
		case MonsterSelectType.SelectRenameTarget:
			return Utils.LOCA("Select Monster to rename", ELoca.UI);
		default:
			return Utils.LOCA("Select Follower", ELoca.UI);
		}
	}

	protected void OnItemHovered(MenuListItem item)
	{
		if (SelectType == MonsterSelectType.SelectFollower && FollowerTooltip != null)
		{
			FollowerTooltip.Open((Monster)item.Displayable);
		}
	}

	protected void OnItemSelected(MenuListItem item)
	{
		SelectedMonster = (Monster)item.Displayable;
		switch (SelectType)
		{
		case MonsterSelectType.SelectItemTarget:
			SelectItemTarget(SelectedMonster);
			break;
		case MonsterSelectType.SelectEvolveTarget:
			SelectEvolveTarget(SelectedMonster);
			break;
		case MonsterSelectType.SelectRenameTarget:
			Close();
			caller.GetComponent<MonsterRenamerNPC>().SelectMonster(SelectedMonster);
			break;
		case MonsterSelectType.SelectFollower:
			Close();
			if (SelectedMonster != PlayerController.Instance.Follower.Monster)
			{
				PlayerController.Instance.Follower.SwitchMonster(SelectedMonster);
			}
			break;
		}
	}

	protected void SelectItemTarget(Monster monster)
	{
		ShiftStone stone = UIController.Instance.IngameMenu.Inventory.CurrentSelectedItem.Item as ShiftStone;
		if (stone == null)
		{
			ConfirmUseConsumable(true);
		}
		else if (stone.StoneType == ShiftStone.EStoneType.ClearStone)
		{
			// The shift menu only shifts and switches, so clearing is done here.
			monster.SetShift(EShift.Normal);
			monster.CalculateCurrentStats();
			ConfirmUseConsumable(false);
		}
		else
		{
			// The shift menu confirms or cancels the use when it is done.
			MenuList.SetLocked(true);
			UIController.Instance.IngameMenu.ShiftSelector.Open(monster, stone);
		}
	}

	protected void SelectEvolveTarget(Monster monster)
	{
		MenuList.SetLocked(true);
		Monster evolveMonster = UIController.Instance.EvolveMenu.CurrentCatalyst.EvolveMonster.GetComponent<Monster>();
		string title = string.Format(Utils.LOCA("Evolve {0}?", ELoca.UI), monster.GetName());
		string message = string.Format(Utils.LOCA("Evolve {0} into {1}?", ELoca.UI), GameDefines.FormatTextAsInfo(monster.GetName()), GameDefines.FormatTextAsInfo(evolveMonster.GetName()));
		PopupController.Instance.ShowHatchRequest(title, message, OnConfirmEvolve, OnDeclineEvolve, evolveMonster, monster.Shift, monster);
	}

	/// <summary>
	/// Runs once the popup has played the evolution: the evolved form replaces the old monster,
	/// which is destroyed, and the catalyst is used up.
	/// </summary>
	protected void OnConfirmEvolve()
	{
		EvolveMenu evolveMenu = UIController.Instance.EvolveMenu;
		Catalyst catalyst = evolveMenu.CurrentCatalyst;
		Monster oldMonster = SelectedMonster;

		Monster evolved = PlayerController.Instance.Monsters.AddMonsterByPrefab(catalyst.EvolveMonster, oldMonster.Shift, false, oldMonster);
		if (PlayerController.Instance.Monsters.Familiar == oldMonster)
		{
			PlayerController.Instance.Monsters.Familiar = evolved;
		}
		PlayerController.Instance.Inventory.RemoveItem(catalyst, 1);
		Destroy(oldMonster.gameObject);

		Close();
		evolveMenu.ReturnFromMonsterSelection();
		// Reopening rebuilds the catalyst list, which has one item less now.
		if (PlayerController.Instance.Inventory.Catalysts.Count > 0)
		{
			evolveMenu.Open();
		}
		else
		{
			evolveMenu.Close();
		}
	}

	protected void OnDeclineEvolve()
	{
		MenuList.SetLocked(false);
	}

	protected void OnSelectionCancelled()
	{
		Close();
		switch (SelectType)
		{
		case MonsterSelectType.SelectItemTarget:
			UIController.Instance.IngameMenu.Inventory.ReturnFromSubmenu();
			break;
		case MonsterSelectType.SelectEvolveTarget:
			UIController.Instance.EvolveMenu.ReturnFromMonsterSelection();
			break;
		}
	}
}
