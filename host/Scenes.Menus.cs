using System.Collections.Generic;
using UnityEngine;

// The pause menu's share of MainScene: its base menu and screens (inventory, equipment, skills, party, shift, map, journal, monster
// selector) with the lists, slots and item templates the code indexes. The templates (a reserve monster button, a skill tree row, a
// base skill icon, a monster selector entry, the shift effects) sit under an inactive holder, as a scene keeps switched-off
// originals to copy from: they never wake themselves, Instantiate makes the live copies.
public static partial class Scenes
{
	static partial void BuildMenus(UIController ui)
	{
		IngameMenuController menu = ui.IngameMenu;
		GameObject templates = Build.Obj("MenuTemplates", ui.transform);
		templates.SetActive(false);
		GameObject monsterButton = MonsterButtonTemplate(templates.transform);

		// The base menu: one column of eight entries, in the order its Start adds them.
		IngameBaseMenu baseMenu = menu.BaseMenu = Build.Add<IngameBaseMenu>("BaseMenu", menu.transform);
		baseMenu.MenuList = Build.List("MenuList", baseMenu.transform, 8);
		Transform entries = baseMenu.MenuList.transform;
		baseMenu.MenuItemInventory = Build.Item("Inventory", entries, "Inventory");
		baseMenu.MenuItemEquipment = Build.Item("Equipment", entries, "Equipment");
		baseMenu.MenuItemSkills = Build.Item("Skills", entries, "Skills");
		baseMenu.MenuItemParty = Build.Item("Party", entries, "Party");
		baseMenu.MenuItemMonsterJournal = Build.Item("MonsterJournal", entries, "Monster Journal");
		baseMenu.MenuItemMap = Build.Item("Map", entries, "Map");
		baseMenu.MenuItemOptions = Build.Item("Options", entries, "Options");
		baseMenu.MenuItemQuit = Build.Item("Quit", entries, "Quit");

		// The party: six summaries, each its own list entry (named after its monster), and reserve buttons made from the template.
		IngameMenuSummary summary = menu.Summary;
		summary.MenuList = Build.List("MenuList", summary.transform);
		foreach (MonsterSummary monsterSummary in summary.Summaries)
			SummaryItem(monsterSummary);
		summary.MonsterButtonPrefab = monsterButton;
		summary.MonsterTooltip = Build.Add<MonsterSummary>("MonsterTooltip", summary.transform);
		SummaryItem(summary.MonsterTooltip);
		summary.MonsterTooltipAnim = Build.Add<UIOpeningAnim>(summary.MonsterTooltip);
		summary.MonsterTooltipAnim.RootElement = summary.MonsterTooltip.gameObject;

		// Equipment: the six slots in EquipmentSlot order, in one column, empty slots kept selectable; the picker's frame sits on it.
		EquipmentMenu equipment = menu.Equipment = Build.Add<EquipmentMenu>("Equipment", menu.transform);
		equipment.MenuList = Build.List("Slots", equipment.transform, 6);
		equipment.InventoryItems = new List<MenuListItem>();
		foreach (string slot in new[] { "Weapon", "Weapon2", "Accessory1", "Accessory2", "Accessory3", "Accessory4" })
		{
			MenuListItem item = Build.Item(slot, equipment.MenuList.transform);
			item.DisplayWhenEmpty = true;
			equipment.InventoryItems.Add(item);
		}
		equipment.InventoryEquipment = Build.List("InventoryEquipment", equipment.transform, 8);
		Build.Add<tk2dSlicedSprite>(equipment.InventoryEquipment);
		equipment.BaseStatsView = StatsView(equipment.transform);
		equipment.ItemTooltip = Tooltip(equipment.transform);

		// Skills: tree rows and base skill icons are copied from their templates.
		SkillMenu skills = menu.Skills = Build.Add<SkillMenu>("Skills", menu.transform);
		skills.SkillBackgroundPrefab = SkillTreeRowTemplate(templates.transform);
		skills.BaseSkillPrefab = Build.Add<BaseSkillIcon>("BaseSkill", templates.transform).gameObject;
		skills.BaseStatsView = StatsView(skills.transform);

		// The inventory opens through its list, so the list sits on the menu itself.
		InventoryMenu inventory = menu.Inventory = Build.Add<InventoryMenu>("Inventory", menu.transform);
		inventory.MenuList = Build.Add<MenuList>(inventory);
		inventory.MenuList.MenuItemPrefab = Assets.MenuItem;
		inventory.MenuList.MaxItemsPerList = 8;
		inventory.ItemTooltip = Tooltip(inventory.transform);

		MapMenu map = menu.Map = Build.Add<MapMenu>("Map", menu.transform);
		map.TilePrefab = Assets.MinimapTile.GetComponent<MinimapTileView>();

		MonsterJournal journal = menu.MonsterJournal = Build.Add<MonsterJournal>("MonsterJournal", menu.transform);
		journal.MenuList = Build.List("MenuList", journal.transform);
		journal.MonsterButtonPrefab = monsterButton;

		MonsterSelector selector = menu.MonsterSelector = Build.Add<MonsterSelector>("MonsterSelector", menu.transform);
		selector.MenuList = Build.List("MenuList", selector.transform, 6);
		selector.MenuList.MenuItemPrefab = SelectorEntryTemplate(templates.transform);

		// The shift menu opens through its list too; its three views are the normal form and the two shifted ones to pick from, light
		// and dark side by side (a column each: the switch stone selects the other shift's column).
		MonsterShiftMenu shift = menu.ShiftSelector = Build.Add<MonsterShiftMenu>("ShiftSelector", menu.transform);
		shift.MenuList = Build.Add<MenuList>(shift);
		shift.MenuList.MenuItemPrefab = Assets.MenuItem;
		shift.MenuList.MaxItemsPerList = 1;
		shift.NormalView = ShiftView("Normal", shift.transform);
		shift.LightView = ShiftView("Light", shift.transform);
		shift.DarkView = ShiftView("Dark", shift.transform);
		shift.LightShiftAnim = EffectTemplate("LightShiftAnim", templates.transform);
		shift.DarkShiftAnim = EffectTemplate("DarkShiftAnim", templates.transform);

		// The Tree of Evolution stands at the west end of the test start, two tiles wide, between the start and the way west.
		Maps.AddTo("KeeperStronghold_Smith", () => Maps.Thing<TreeOfEvolution>("TreeOfEvolution", 1, 2, 2, 3));
	}

	// A party summary is its own menu entry; the entry's text is the summary's name line.
	static void SummaryItem(MonsterSummary monsterSummary)
	{
		monsterSummary.Root = Build.Obj("Root", monsterSummary.transform);
		monsterSummary.Name = Build.Add<tk2dTextMesh>("Name", monsterSummary.Root.transform);
		monsterSummary.MenuItem = Build.Add<MenuListItem>(monsterSummary);
		monsterSummary.MenuItem.Text = monsterSummary.Name;
	}

	static GameObject MonsterButtonTemplate(Transform holder)
	{
		MonsterButton button = Build.Add<MonsterButton>("MonsterButton", holder);
		button.MenuListItem = Build.Add<MenuListItem>(button);
		button.Background = Build.Add<tk2dSlicedSprite>("Background", button.transform);
		button.Background.dimensions = new Vector2(24f, 24f);
		button.MenuListItem.Background = button.Background;
		button.Sprite = Build.Add<tk2dClippedSprite>("Sprite", button.transform);
		button.animator = Build.Add<tk2dSpriteAnimator>(button.Sprite);
		return button.gameObject;
	}

	// One tier row of a skill tree: five icon slots (the code centres up to five skills and steps through indexes 0 to 4).
	static GameObject SkillTreeRowTemplate(Transform holder)
	{
		SkillTreeView row = Build.Add<SkillTreeView>("SkillTreeRow", holder);
		row.Background = Build.Add<tk2dSlicedSprite>("Background", row.transform);
		row.TBD = Build.Add<tk2dTextMesh>("TBD", row.transform);
		row.Icons = Build.Many<SkillTreeIcon>(5, "Icon", row.transform);
		return row.gameObject;
	}

	static GameObject SelectorEntryTemplate(Transform holder)
	{
		MenuListItem entry = Build.Add<MenuListItem>("MonsterSelectorEntry", holder);
		entry.Text = Build.Add<tk2dTextMesh>("Name", entry.transform);
		entry.InfoText = Build.Add<tk2dTextMesh>("Level", entry.transform);
		MonsterSelectorView view = Build.Add<MonsterSelectorView>(entry);
		view.MonsterSprite = Build.Add<tk2dSprite>("Monster", entry.transform);
		view.Animator = Build.Add<tk2dSpriteAnimator>(view.MonsterSprite);
		return entry.gameObject;
	}

	static MonsterShiftView ShiftView(string name, Transform parent)
	{
		MonsterShiftView view = Build.Add<MonsterShiftView>(name + "View", parent);
		view.MenuItem = Build.Item(name, view.transform, name);
		view.MonsterSprite = Build.Add<tk2dSprite>("Monster", view.transform);
		view.Animator = Build.Add<tk2dSpriteAnimator>(view.MonsterSprite);
		view.BaseStats = StatsView(view.transform);
		return view;
	}

	static GameObject EffectTemplate(string name, Transform holder)
	{
		AnimElement effect = Build.Add<AnimElement>(name, holder);
		effect.Duration = 1f;
		return effect.gameObject;
	}

	// An item tooltip: a weapon's attack and magic values sit under their icons, which only a weapon shows.
	static ItemTooltip Tooltip(Transform parent)
	{
		ItemTooltip tooltip = Build.Add<ItemTooltip>("ItemTooltip", parent);
		tooltip.AttackIcon = Build.Add<tk2dSprite>("AttackIcon", tooltip.transform);
		tooltip.AttackValue = Build.Add<tk2dTextMesh>("AttackValue", tooltip.AttackIcon.transform);
		tooltip.MagicIcon = Build.Add<tk2dSprite>("MagicIcon", tooltip.transform);
		tooltip.MagicValue = Build.Add<tk2dTextMesh>("MagicValue", tooltip.MagicIcon.transform);
		return tooltip;
	}

	// Base stat bars: five icons with room for the highest stat value.
	static BaseStatsView StatsView(Transform parent)
	{
		BaseStatsView view = Build.Add<BaseStatsView>("BaseStats", parent);
		view.IconAttack = StatIcon("Attack", view.transform);
		view.IconMagic = StatIcon("Magic", view.transform);
		view.IconDefense = StatIcon("Defense", view.transform);
		view.IconHealth = StatIcon("Health", view.transform);
		view.IconMana = StatIcon("Mana", view.transform);
		return view;
	}

	static BaseStatIcon StatIcon(string name, Transform parent)
	{
		BaseStatIcon icon = Build.Add<BaseStatIcon>(name, parent);
		icon.bars = Build.Many<tk2dTiledSprite>(30, "Bar", icon.transform);
		return icon;
	}
}
