using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Battle action menu: default actions first, then the current monster's skills, with a portrait
/// and mana bar per player monster above them.
/// </summary>
public class CombatMenu : MonoBehaviour
{
	// region header region {{{
	[SerializeField]
	private MonsterPortrait[] monsterPortraits = null;

	public const int MENU_COLUMNS = 3;

	[SerializeField]
	private ManaBar[] manaBars = null;

	public MenuList MenuList = null;

	[SerializeField]
	private tk2dTiledSprite header = null;
	[SerializeField]
	private float BorderSize = 2;
	[SerializeField]
	private float HeaderMenuItemsSpacing = 2;
	[SerializeField]
	private tk2dSlicedSprite border = null;

	public GameObject LevelSelectButton = null;
	// }}}

	// used variables in the back
	private Monster currentMonster;
	private tk2dSlicedSprite background;

	/// <summary>
	/// Hooked up in Awake so hovering works from the first ShowActions, even though Start hides the
	/// object.
	/// </summary>
	protected void Awake()
	{
		background = GetComponent<tk2dSlicedSprite>();

		// register event delegates
		MenuList.OnItemHovered = OnItemHovered;
	}

	protected void Start()
	{
		gameObject.SetActive(false);
	}

	protected void Update()
	{
	}

	public void SetSelectingAction(bool isSelecting)
	{
		if (isSelecting)
		{
			ColorTween.StartTween(border.gameObject, new Color(0.4f, 0.4f, 0.4f), new Color(0.8f, 0.8f, 0.8f), 2, ColorTween.Type.PulseEndless, 0);
		}
		else
		{
			ColorTween.EndTween(border.gameObject);
		}
	}

	// shows the menu
	public void ShowActions(Monster monster)
	{
		gameObject.SetActive(true);

		currentMonster = monster;
		// Collapse the height to the border first; the real height is set once the item count is
		// known.
		background.dimensions = new Vector2(background.dimensions.x, BorderSize);

		MenuList.Clear();

		// fill the menu list with the default actions
		GameObject attackReplacement = monster.SkillManager.GetDefaultAttackReplacement();
		// Default action slots are always filled up to MaxItemsPerList so the monster's own skills
		// always start at the same index.
		for (int i = 0; i < MenuList.MaxItemsPerList; i++) // the default actions are always shown
		{
			if (i < GameController.Instance.Combat.DefaultActions.Count) // but when there are invalid default actions, we insert a null action
			{

				BaseAction action = GameController.Instance.Combat.DefaultActions[i].GetComponent<BaseAction>();
				// Slot 0 holds the default attack, which a skill may replace.
				if (i == 0 && attackReplacement != null)
					action = attackReplacement.GetComponent<BaseAction>();

				MenuListItem item = MenuList.AddDisplayable(action, -1, -1);
				item.GetComponent<CombatMenuItem>().SetAction(action, true);
				if (i == 1) // disable the flee action in Keeper battles
					item.SetDisabled(CombatController.Instance.CurrentEncounter.IsKeeperBattle);
			}
			else
			{
				MenuList.AddDisplayable(null, -1, -1);
			}
		}

		// fill up the rest of the menu list with the actions of the current monster
		for (int i = 0; i < monster.SkillManager.Actions.Count; i++)
		{
			BaseAction castableAction = monster.SkillManager.Actions[i].GetCastableAction(monster);
			MenuListItem item = MenuList.AddDisplayable(castableAction, -1, -1);
			// The level icon is hidden only when the castable action is the listed skill itself,
			// meaning the listed level is usable.
			item.GetComponent<CombatMenuItem>().SetAction(castableAction, castableAction == monster.SkillManager.Actions[i]);
			item.SetDisabled(!castableAction.CanUseAction(monster));
		}

		// calculate the number of actions
		int count = Mathf.Min(MenuList.MaxItemsPerList, monster.SkillManager.Actions.Count);
		count = Mathf.Max(count, GameController.Instance.Combat.DefaultActions.Count);

		// update the menu background size
		Vector2 size = MenuList.TotalSize;
		float width = size.x + BorderSize;
		// Only the shrunk item height is used per row; border, header spacing and header height
		// are added once.
		float height = count * MenuList.MenuListItemPrefab.ShrinkedItemSize.y + BorderSize + HeaderMenuItemsSpacing + header.dimensions.y;
		background.dimensions = new Vector2(width, height);
		border.dimensions = background.dimensions;

		// update the header monster display
		header.transform.localPosition = new Vector3(0, (background.dimensions.y - header.dimensions.y - BorderSize) / 2, -0.1f);
		header.dimensions = new Vector2(width - 6, header.dimensions.y);
		for (int i=0; i<Constants.ACTIVE_MONSTER_COUNT; ++i)
        {
			List<Monster> monsters = GameController.Instance.Combat.PlayerMonsters;
			if (i < monsters.Count)
            {
				float posX = 0;
				// the arrows point to battle directions, but the monster list order is fixed, so we must rotate it
				int idx = GameController.Instance.Combat.Direction == 1 ? monsters.Count - 1 - i : i;
				Monster portraitMonster = monsters[idx];

				// Portraits are centred. Three sit at -60, 0, 60; two at -30, 30; one stays at 0.
				if (monsters.Count == Constants.ACTIVE_MONSTER_COUNT )
					posX = -60 + i * 60;
				else if (monsters.Count == 2)
					posX = -30 + i * 60;

				monsterPortraits[i].gameObject.SetActive(true);
				monsterPortraits[i].SetSelected(portraitMonster == currentMonster);
				monsterPortraits[i].SetMonster(portraitMonster);
				monsterPortraits[i].transform.localPosition = new Vector3(posX, monsterPortraits[i].transform.localPosition.y, -0.1f);

				manaBars[i].gameObject.SetActive(true);
				manaBars[i].SetMonster(portraitMonster);
				manaBars[i].transform.localPosition = new Vector3(posX, manaBars[i].transform.localPosition.y, -0.1f);
				manaBars[i].SetSelected(portraitMonster == currentMonster);
			}
            else
            {
				manaBars[i].gameObject.SetActive(false);
				monsterPortraits[i].gameObject.SetActive(false);
            }
        }

		SetSelectingAction(true);


		// Index 1 is used only when the monster has skills; with none, the first item is selected.
		MenuList.DefaultListIndex = monster.SkillManager.Actions.Count > 0 ? 1 : 0; // select the second item to "Defend"

		// update the root element's position
		float startOffset = -(MenuList.MaxItemsPerList - count) * MenuList.MenuListItemPrefab.ExpandedItemSize.y / 2;
		MenuList.RootElement.transform.localPosition = new Vector3(0, -(HeaderMenuItemsSpacing + header.dimensions.y) / 2 + startOffset, 0);
		MenuList.Open(true);

		LevelSelectButton.transform.localPosition = Utils.VectorChangeY(LevelSelectButton.transform.localPosition, -background.dimensions.y / 2 - 8);

		UIController.Instance.BuffInfoOverlay.SetMonsterInfoAvailable();
	}

	Monster GetMonsterByHeaderPosition(int pos)
    {
		List<Monster> monsters = GameController.Instance.Combat.PlayerMonsters;

		// early return when there's no other monster
		if (monsters.Count == 1 && pos != 0)
			return null;

		// Wraps pos around the fixed monster list in battle direction. The modulo can be negative
		// in C#, so it is corrected below. Example: index 0, pos 1, Direction 1, 3 monsters gives
		// -1, which becomes 2.
		int idx = (monsters.IndexOf(currentMonster) - pos * GameController.Instance.Combat.Direction) % monsters.Count;
		if (idx < 0)
			idx += monsters.Count;

		return monsters[idx];
    }

	public void Close()
	{
		MenuList.Close(true);
		UIController.Instance.CombatUI.Tooltip.Hide();

		// clear all health bar previews
		foreach (Monster monster in CombatController.Instance.Enemies)
			monster.HealthBar.ClearPreview();

		UIController.Instance.BuffInfoOverlay.SetMonsterInfoUnavailable();
	}

	public void OnItemHovered(MenuListItem item)
	{
		BaseAction action = ((BaseAction)item.Displayable);

		// show the tooltip
		UIController.Instance.CombatUI.Tooltip.ShowTooltip(action, GameController.Instance.Combat.CurrentMonster);

		// show/hide the level select button
		LevelSelectButton.gameObject.SetActive(ActionHasMultipleLevels(action));
		// The button follows the hovered column, 18 units apart, starting at -69.
		LevelSelectButton.transform.localPosition = Utils.VectorChangeX(LevelSelectButton.transform.localPosition, -69 + MenuList.CurrentListIndex * 18);

		// bottom info bar
		for (int i=0; i<MENU_COLUMNS; ++i)
			if (manaBars[i].Monster == currentMonster)
				manaBars[i].UpdateMana(action);

		// preview action
		CombatController.Instance.PreviewAction(action);
	}

	/// <summary>
	/// True when hovering should offer the level picker for this action.
	/// </summary>
	public bool ActionHasMultipleLevels(BaseAction action)
	{
		// never show for shuffle
		if (CombatController.Instance.DefaultActions.Contains(action.gameObject))
			return false;

		// show for actions with a parent
		if (action.ParentAction != null)
			return true;

		// show for actions not being showed already
		if (!currentMonster.SkillManager.Actions.Contains(action))
			return true;

		return false;
	}
}
