/*
 * Lists the levels of one skill for the current monster, starting from its highest available
 * version and following ParentAction links down. Entries costing more mana than the monster has
 * are disabled, and the initial selection index equals their count. Hovering shows the tooltip and
 * previews the action; cancelling hands control back to the combat menu by re-hovering its current
 * item; selecting locks the list and passes the action to CombatController.
 */
using UnityEngine;

public class LevelSelectMenu : MonoBehaviour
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
		originalPos = MenuList.RootElement.transform.localPosition;
	}

    protected void Start()
    {
		gameObject.SetActive(false);
	}

    public void Open(BaseAction action)
	{
		IsOpen = true;

		MenuList.Clear();

		int startIndex = 0;
		BaseAction currentAction = CombatController.Instance.CurrentMonster.SkillManager.GetHighestAvailableSkill(action);

		while (currentAction != null)
		{
			MenuListItem item = MenuList.AddDisplayable(currentAction, -1, -1);
			item.GetComponent<CombatMenuItem>().LevelIcon.gameObject.SetActive(false);
			item.GetComponent<CombatMenuItem>().SetAction(currentAction, true);
			item.SetDisabled(currentAction.GetManaCost(CombatController.Instance.CurrentMonster) > CombatController.Instance.CurrentMonster.CurrentMana);
			// With two of four levels unaffordable, selection starts at index 2, the first
			// affordable entry when the costly ones are listed first.
			if (item.IsDisabled)
				startIndex++;

			currentAction = currentAction.ParentAction;
		}

		MenuList.Open(true);
		MenuList.SelectByIndex(startIndex, false);
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		MenuList.OnItemSelected = OnItemSelected;

		// update the background size and menu position
		Background.dimensions = MenuList.CurrentSize + BorderSize;
		// The list is positioned for five items; each missing item moves the root 9 units down, so
		// three items shift it 18.
		MenuList.RootElement.transform.localPosition = originalPos + Vector3.down * (5 - MenuList.DisplayableItemCount) * 9;

		// update the header
		Header.dimensions = new Vector2(Background.dimensions.x - 6, Header.dimensions.y);
		Header.transform.localPosition = Utils.VectorChangeY(Header.transform.localPosition, MenuList.CurrentSize.y / 2 + 2);
	}

	public void Close()
	{
		IsOpen = false;
		MenuList.Close(true, false);
	}

	protected void OnSelectionCancelled()
	{
		CombatController.Instance.CancelActionLevelSelection();
		Close();
		// Re-hovering the combat menu's current item restores the tooltip, level select button and
		// preview this menu had replaced.
		CombatUIController.Instance.Menu.OnItemHovered(CombatUIController.Instance.Menu.MenuList.CurrentSelected);
	}

	protected void OnItemHovered(MenuListItem item)
	{
		BaseAction action = (BaseAction)item.Displayable;

		CombatUIController.Instance.Tooltip.ShowTooltip(action, CombatController.Instance.CurrentMonster);

		// preview health
		CombatController.Instance.PreviewAction(action);
	}

	protected void OnItemSelected(MenuListItem item)
	{
		// The list is locked before the action is handed over, so no further item can be chosen.
		MenuList.SetLocked(true);
		CombatController.Instance.SelectAction((BaseAction)item.Displayable);
	}

}
