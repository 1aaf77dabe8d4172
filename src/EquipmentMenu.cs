/*
 * An equipment screen for one party monster. The main list has one row per equipment slot;
 * selecting a row opens a second list of inventory equipment that fits that slot. Hovering an
 * inventory item previews stat differences by equipping it on trial, reading the stats and
 * equipping the previous piece back. Selecting it equips it and returns the old piece to the
 * inventory. SelectMonster redraws the slot rows, stats and sprite, and runs again after every
 * change; the monster inputs switch monsters and Interact unequips the highlighted slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentMenu : MonoBehaviour
{
	public BaseStatsView BaseStatsView;
	public tk2dSprite Monster;
	public tk2dSpriteAnimator MonsterAnimator;
	public tk2dTextMesh Level;

	public MenuList MenuList;
	public MenuList InventoryEquipment;
	public ItemTooltip ItemTooltip;
	public tk2dTiledSprite InventoryHeader;
	public Vector2 InventoryBorderSize;
	public GameObject UnequipButton;
	public UIOpeningAnim OpeningAnim;
	/// <summary>
	/// One row per slot, indexed by the EquipmentSlot value. Start adds them to MenuList in this
	/// order, so GetCurrentSlot can cast MenuList.CurrentIndex straight to a slot.
	/// </summary>
	public List<MenuListItem> InventoryItems;
	public GameObject AccessoriesRoot;
	public tk2dTextMesh CurrentAttack;
	public tk2dTextMesh CurrentMagic;
	public tk2dTextMesh CurrentDefense;
	public tk2dTextMesh CurrentHealth;
	public tk2dTextMesh CurrentMana;
	public tk2dTextMesh CurrentCritChance;
	public tk2dTextMesh CurrentCritDmg;
	public tk2dTextMesh CurrentManaRegen;
	public tk2dTextMesh CurrentDamageReduction;
	public tk2dTextMesh PreviewAttack;
	public tk2dTextMesh PreviewMagic;
	public tk2dTextMesh PreviewDefense;
	public tk2dTextMesh PreviewHealth;
	public tk2dTextMesh PreviewMana;
	public tk2dTextMesh PreviewCritChance;
	public tk2dTextMesh PreviewCritDmg;
	public tk2dTextMesh PreviewManaRegen;
	public tk2dTextMesh PreviewDamageReduction;

	Monster monster;
	/// <summary>
	/// Captured in Awake. The inventory list is placed relative to this position, and the unequip
	/// button is offset from its own original position.
	/// </summary>
	Vector3 originalInventoryPos;
	Vector3 originalUnequipPos;
	MonsterVisuals monsterVisuals;
	/// <summary>
	/// Update ignores all input while this is false.
	/// </summary>
	bool isOpen;

	public Monster CurrentMonster { get { return monster; } }

	/// <summary>
	/// Needs Awake to have run, because SelectMonster initialises the monsterVisuals that Awake
	/// creates.
	/// </summary>
	public void Open(Monster monster)
	{
		UIController.Instance.ShadeLayer.Show(gameObject);
		OpeningAnim.Open();

		SelectMonster(monster);
		// A null equipment hides every preview number; the slot argument is not used in that case.
		SelectPreviewIem(null, EquipmentManager.EquipmentSlot.Weapon);
		gameObject.SetActive(true);
		isOpen = true;
		MenuList.Open(true, 0.03f);
	}

	/// <summary>
	/// Setting isOpen to false stops Update from reacting to input, and the preview visuals are
	/// disabled.
	/// </summary>
	public void Close()
	{
		UIController.Instance.ShadeLayer.Hide(gameObject);
		OpeningAnim.Close();
		ItemTooltip.Close();
		isOpen = false;
		ItemTooltip.gameObject.SetActive(false);
		monsterVisuals.Disable();
	}

	public void EquipNewItem(InventoryItem equipment, EquipmentManager.EquipmentSlot slot)
	{
		// Equip returns the piece that was in the slot. That piece goes back to the inventory with
		// a count of 1 after the new one is removed, and SelectMonster then redraws.
		Equipment previousEquipment = monster.Equipment.Equip(equipment.Equipment, slot);
		PlayerController.Instance.Inventory.RemoveItem(equipment.Equipment);
		if (previousEquipment != null)
			PlayerController.Instance.Inventory.AddItem(previousEquipment, 1);
		SelectMonster(monster);
	}

	private void SelectMonster(Monster monster)
	{
		this.monster = monster;

		// Take care of showing the right number of weapons/accesories
		bool hasTwoWeapons = monster.Equipment.GetWeaponSlotCount() > 1;
		// The Weapon2 row is hidden and made unselectable for monsters with one weapon slot. With
		// two weapon slots the accessories block moves down 18 units to make room.
		InventoryItems[(int)EquipmentManager.EquipmentSlot.Weapon2].IsSelectable = hasTwoWeapons;
		InventoryItems[(int)EquipmentManager.EquipmentSlot.Weapon2].gameObject.SetActive(hasTwoWeapons);
		AccessoriesRoot.transform.localPosition = hasTwoWeapons ? new Vector3(0,-18,0) : Vector3.zero;

		// The Accessorie4 row is shown only when the monster has more than three accessory slots.
		bool hasAllAccesories = monster.Equipment.GetAccessorieSlotCount() > 3;
		InventoryItems[(int)EquipmentManager.EquipmentSlot.Accessorie4].IsSelectable = hasAllAccesories;
		InventoryItems[(int)EquipmentManager.EquipmentSlot.Accessorie4].gameObject.SetActive(hasAllAccesories);
		// Without the fourth accessory slot, the unequip button moves up 18 units to fill the
		// space.
		UnequipButton.transform.localPosition = hasAllAccesories ? originalUnequipPos : originalUnequipPos + new Vector3(0, 18);

		BaseStatsView.DisplayBaseStats(monster);

		// Update visuals
		Level.text = "Lvl " + monster.Level;
		CurrentAttack.text = monster.CurrentStats.attack.ToString();
		CurrentMagic.text = monster.CurrentStats.magic.ToString();
		CurrentDefense.text = monster.CurrentStats.defense.ToString();
		CurrentHealth.text = monster.CurrentStats.health.ToString();
		CurrentMana.text = monster.CurrentStats.mana.ToString();
		// Crit chance and crit damage are fractions shown as percentages: 0.12 becomes "12%", and
		// 0.5 crit damage becomes "+50%".
		CurrentCritChance.text = Mathf.RoundToInt(monster.CurrentStats.critChance * 100f) + "%";
		CurrentCritDmg.text = "+" + Mathf.RoundToInt(monster.CurrentStats.critDamage * 100f) + "%";
		CurrentManaRegen.text = monster.ManaRegeneration.ToString();
		CurrentDamageReduction.text = Mathf.RoundToInt(monster.GetDamageReduction() * 100f) + "%";
		monster.Sprite.SetSprite(monster.Sprite.Collection, monster.Sprite.spriteId);
		MonsterAnimator.Library = monster.Animator.Library;
		MonsterAnimator.Play("idle");
		monsterVisuals.Init(monster, MonsterAnimator);

		// Skips the rows hidden above; every other row shows what the monster's equipment array
		// holds at that slot index.
		for (int i = 0; i < monster.Equipment.Equipment.Length; i++)
		{
			if (i == (int)EquipmentManager.EquipmentSlot.Weapon2 && !hasTwoWeapons)
				continue;
			else if (i == (int)EquipmentManager.EquipmentSlot.Accessorie4 && !hasAllAccesories)
				continue;
			
			InventoryItems[i].SetDisplayable(monster.Equipment.Equipment[i]);
		}
	}

	/// <summary>
	/// Takes a snapshot of the stats, equips the hovered piece on trial and takes a second
	/// snapshot. It shows the differences, then equips the previous piece back, so the monster's
	/// loadout ends as it began.
	/// </summary>
	public void SelectPreviewIem(Equipment equipment, EquipmentManager.EquipmentSlot slot)
	{
		if (equipment != null)
		{
			int previewAtk = monster.CurrentStats.attack, prevMag = monster.CurrentStats.magic, prevDef = monster.CurrentStats.defense, prevHp = monster.CurrentStats.health, prevMp = monster.CurrentStats.mana;
			float prevCrit = monster.CurrentStats.critChance, prevCritDmg = monster.CurrentStats.critDamage;
			int prevManaRegen = monster.ManaRegeneration;
			float prevDamageReduction = monster.GetDamageReduction();

			Equipment prevEquipment = monster.Equipment.Equip(equipment, slot);

			int atk = monster.CurrentStats.attack, mag = monster.CurrentStats.magic, def = monster.CurrentStats.defense, hp = monster.CurrentStats.health, mp = monster.CurrentStats.mana;
			float crit = monster.CurrentStats.critChance, critDmg = monster.CurrentStats.critDamage;
			int manaRegen = monster.ManaRegeneration;
			float damageReduction = monster.GetDamageReduction();

			PreviewValue(PreviewAttack, previewAtk, atk, false);
			PreviewValue(PreviewMagic, prevMag, mag, false);
			PreviewValue(PreviewDefense, prevDef, def, false);
			PreviewValue(PreviewHealth, prevHp, hp, false);
			PreviewValue(PreviewMana, prevMp, mp, false);
			PreviewValue(PreviewCritChance, prevCrit, crit, true);
			PreviewValue(PreviewCritDmg, prevCritDmg, critDmg, true);
			PreviewValue(PreviewManaRegen, prevManaRegen, manaRegen, false);
			PreviewValue(PreviewDamageReduction, prevDamageReduction, damageReduction, true);

			// Restores the original piece. Without this, merely hovering would change the
			// monster's equipment without touching the inventory.
			monster.Equipment.Equip(prevEquipment, slot);
		}
		else
		{
			PreviewAttack.gameObject.SetActive(false);
			PreviewMagic.gameObject.SetActive(false);
			PreviewDefense.gameObject.SetActive(false);
			PreviewHealth.gameObject.SetActive(false);
			PreviewMana.gameObject.SetActive(false);
			PreviewCritChance.gameObject.SetActive(false);
			PreviewCritDmg.gameObject.SetActive(false);
			PreviewManaRegen.gameObject.SetActive(false);
			PreviewDamageReduction.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the field when nothing changes. For percent fields, "no change" means the rounded
	/// percentage difference is 0, so crit 0.101 against 0.104 stays hidden. Gains get a "+" in
	/// green; losses are red, with the minus sign coming from the number itself. Attack 10 to 14
	/// shows "+4", and crit 0.10 to 0.05 shows "-5%".
	/// </summary>
	void PreviewValue(tk2dTextMesh text, float oldValue, float newValue, bool percent)
	{
		if (percent && Mathf.RoundToInt((newValue - oldValue) * 100f) == 0)
			text.gameObject.SetActive(false);
		else if (oldValue != newValue)
		{
			text.gameObject.SetActive(true);

			if (newValue > oldValue)
			{
				text.text = "+";
				text.color = new Color(0.2f, 0.45f, 0f);
			}
			else
			{
				text.text = string.Empty;
				text.color = new Color(0.5f, 0.18f, 0.08f);
			}
			if (percent)
				text.text += Mathf.RoundToInt((newValue - oldValue) * 100f) + "%";
			else
				text.text += (newValue - oldValue).ToString();
		}
		else
		{
			text.gameObject.SetActive(false);
		}
	}

	void Awake()
	{
		// Activates the inventory list and tooltip objects so they initialise. The handlers are
		// assigned with "=" rather than added, so each list has exactly these callbacks.
		InventoryEquipment.gameObject.SetActive(true);
		ItemTooltip.gameObject.SetActive(true);

		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		MenuList.OnItemHovered = OnItemHovered;
		InventoryEquipment.OnItemHovered = OnInventoryItemHovered;
		InventoryEquipment.OnItemSelected = OnInventoryItemSelected;
		InventoryEquipment.OnSelectionCancelled = CloseInventoryMenu;

		// The visuals component is attached once to the preview sprite's object. SelectMonster
		// re-initialises it for each monster, and Close disables it.
		monsterVisuals = Monster.gameObject.AddComponent<MonsterVisuals>();

		// Read here, before SelectMonster or OpenInventoryMenu move these objects, so later
		// offsets always start from the layout's original positions.
		originalInventoryPos = InventoryEquipment.transform.localPosition;
		originalUnequipPos = UnequipButton.transform.localPosition;
	}

	// Use this for initialization
	void Start()
	{
		// Adds the slot rows to the list, then hides the screen until Open.
		for (int i = 0; i < InventoryItems.Count; ++i)
			MenuList.AddMenuItem(InventoryItems[i]);

		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update()
	{
		// Input is handled only while the screen is open and the game state allows IngameMenu
		// input.
		if (!GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu) || !isOpen)
			return;

		if (InputController.Instance.GetKeyDown(EInputType.LeftMonster))
		{
			SwitchMonster(-1);
		}
		else if (InputController.Instance.GetKeyDown(EInputType.RightMonster))
		{
			SwitchMonster(1);
		}
		else if (InputController.Instance.GetKeyDown(EInputType.Interact) && MenuList.IsSelecting && MenuList.CurrentSelected.Displayable != null)
		{
			// Interact unequips the highlighted slot when it holds a piece: the slot is set to
			// null, the piece returns to the inventory, and the rows are redrawn.
			Equipment previousEquipment = (Equipment)MenuList.CurrentSelected.Displayable;
			monster.Equipment.Equip(null, GetCurrentSlot());
			if (previousEquipment != null)
				PlayerController.Instance.Inventory.AddItem(previousEquipment, 1);
			SelectMonster(monster);
			UnequipButton.gameObject.SetActive(false);
			ItemTooltip.Close();
		}
	}

	void SwitchMonster(int dir)
	{
		// dir is -1 or +1 from Update. After switching monsters, the preview is cleared, the slot
		// list is unlocked and reset to its first row, and any open inventory list is closed.
		SelectMonster(PlayerController.Instance.Monsters.GetNextMonster(monster, dir));
		SelectPreviewIem(null, EquipmentManager.EquipmentSlot.Weapon);

		MenuList.SetLocked(false);
		MenuList.SelectByIndex(0, false);
		if (InventoryEquipment.IsSelecting)
			CloseInventoryMenu();

		SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterTurn);
	}

	private void OnItemSelected(MenuListItem item)
	{
		MenuList.SetLocked(true);
		OpenInventoryMenu();
	}

	private void OnInventoryItemSelected(MenuListItem item)
	{
		// Update monster equipment here
		EquipNewItem((InventoryItem)item.Displayable, GetCurrentSlot());
		CloseInventoryMenu();
	}

	EquipmentManager.EquipmentSlot GetCurrentSlot()
	{
		// Relies on the slot rows having been added in EquipmentSlot order in Start.
		return (EquipmentManager.EquipmentSlot)MenuList.CurrentIndex;
	}

	/// <summary>
	/// Rebuilds the inventory list for the highlighted slot. Both weapon slots list only weapons,
	/// and every other slot lists all non-weapons. An item is disabled when HasWeaponTypeEquipped
	/// or HasAccessoryTypeEquipped reports true for it in that slot.
	/// </summary>
	private void OpenInventoryMenu()
	{
		InventoryEquipment.Clear();

		// Populate inventory menu
		InventoryManager inventory = PlayerController.Instance.Inventory;
		for (int i = 0; i < inventory.Equipment.Count; ++i)
		{
			InventoryItem item = inventory.Equipment[i];
			if (GetCurrentSlot() == EquipmentManager.EquipmentSlot.Weapon || GetCurrentSlot() == EquipmentManager.EquipmentSlot.Weapon2)
			{
				if (item.Equipment.Type == Equipment.EquipmentType.Weapon)
				{
					MenuListItem menuListItem = InventoryEquipment.AddDisplayable(item);
					Utils.AdjustInventoryText(menuListItem, item);
					menuListItem.SetDisabled(monster.Equipment.HasWeaponTypeEquipped(GetCurrentSlot(), item.Equipment));
				}
			}
			else
			{
				if (item.Equipment.Type != Equipment.EquipmentType.Weapon)
				{
					MenuListItem menuListItem = InventoryEquipment.AddDisplayable(item);
					Utils.AdjustInventoryText(menuListItem, item);
					menuListItem.SetDisabled(monster.Equipment.HasAccessoryTypeEquipped(GetCurrentSlot(), item.Equipment));
				}
			}
		}

		// With no matching items, SelectNothing leaves the list without a selection.
		if (InventoryEquipment.DisplayableItemCount > 0)
		{
			InventoryEquipment.SetSelecting(true, 0.1f);
			InventoryEquipment.SelectByIndex(0);
		}
		else
			InventoryEquipment.SelectNothing();

		// Calculate background size
		tk2dSlicedSprite background = InventoryEquipment.GetComponent<tk2dSlicedSprite>();
		// The background is the list size plus the border, and the header is 6 units narrower than
		// that. The list then shifts right by half of how much it is wider than one item: a
		// 200-wide list with 160-wide items moves 20 units right.
		background.dimensions = InventoryEquipment.TotalSize + InventoryBorderSize;
		InventoryHeader.dimensions = new Vector2(InventoryEquipment.TotalSize.x + InventoryBorderSize.x - 6, InventoryHeader.dimensions.y);
		InventoryEquipment.SetPosition(originalInventoryPos + (Vector3.right * (InventoryEquipment.TotalSize.x - InventoryEquipment.MenuListItemPrefab.ExpandedItemSize.x) / 2));
		InventoryEquipment.Open();
	}

	/// <summary>
	/// Unlocks the slot list and clears the preview. It then re-runs the hover handler so the
	/// tooltip and the unequip button match the highlighted slot again.
	/// </summary>
	private void CloseInventoryMenu()
	{
		InventoryEquipment.Close();
		MenuList.SetLocked(false);
		SelectPreviewIem(null, EquipmentManager.EquipmentSlot.Weapon);
		OnItemHovered(MenuList.CurrentSelected);
	}

	private void OnSelectionCancelled()
	{
		// Cancelling on the slot list leaves the whole screen and hands control back to the
		// in-game menu.
		Close();
		UIController.Instance.IngameMenu.ReturnFromSubmenu();
		MenuList.SetSelecting(false);
	}

	private void OnItemHovered(MenuListItem item)
	{
		ItemTooltip.Open((BaseItem)item.Displayable); // from currently selected to hovered
		// The unequip button appears only when the hovered slot holds a piece.
		UnequipButton.gameObject.SetActive(item.Displayable != null);
	}

	private void OnInventoryItemHovered(MenuListItem item)
	{
		// Previews the hovered inventory piece against the highlighted slot; a row with nothing in
		// it clears the preview and the tooltip.
		if (item.Displayable != null)
		{
			Equipment equipment = ((InventoryItem)item.Displayable).Equipment;
			SelectPreviewIem(equipment, GetCurrentSlot()); // from current monster to hovered
			ItemTooltip.Open(equipment); // from currect to hovered
		}
		else
		{
			SelectPreviewIem(null, GetCurrentSlot()); // from current monster to hovered
			ItemTooltip.Open(null); // from currect to hovered
		}
	}
}
