/*
 * Shows the player's party in one MenuList: six MonsterSummary slots for active monsters and a
 * grid of buttons for inactive ones. The grid grows on demand, and the background and root are
 * resized and moved to fit it. When the base menu's current entry is Party, picking two monsters
 * swaps them. Otherwise the picked monster is passed to the base menu. Hovering a grid button
 * shows a tooltip for its monster, and hovering a summary hides the tooltip.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameMenuSummary : MonoBehaviour
{
	public List<MonsterSummary> Summaries;
	public MenuList MenuList;

	public UIOpeningAnim OpeningAnim;
	public GameObject Root;

	public GameObject MonsterButtonRoot;
	public GameObject MonsterButtonPrefab;
	public tk2dSlicedSprite Background;
	public UIOpeningAnim MonsterTooltipAnim;
	public MonsterSummary MonsterTooltip;
	public PlayerSummary PlayerSummary;

	/// <summary>
	/// Buttons are created as needed and then reused. Buttons past the current inactive count are
	/// cleared, not destroyed.
	/// </summary>
	protected List<MonsterButton> monsterButtons;
	protected Vector2 originBackgroundSize;
	/// <summary>
	/// The first monster picked in a party swap, kept until a second pick or a cancel.
	/// </summary>
	protected MonsterMenuItem selectedMonster;

    public void Open()
	{
		gameObject.SetActive(true);
		OpeningAnim.Open(true);
		MenuList.Open(false);
		
		UpdateSummaries();
		MonsterTooltipAnim.gameObject.SetActive(false);
		// Ends pending timers on this object, such as a CloseFinished scheduled by a recent Close,
		// so reopening soon after closing does not close the summaries again.
		Timer.EndTimers(gameObject);
	}
	public void UpdateSummaries()
	{
		PlayerSummary.UpdateData();
		Vector2 buttonDimensions = MonsterButtonPrefab.GetComponent<MonsterButton>().Background.dimensions;

		for (int i = 0; i < Summaries.Count; i++)
		{
			Monster monster = PlayerController.Instance.Monsters.GetActiveMonster(i);
			Summaries[i].SetMonster(monster, 1, false);
			// Empty active slots cannot be selected.
			Summaries[i].MenuItem.IsSelectable = monster != null;
		}
		// Nine buttons per row. Button i goes to column i % 9 and row i / 9 with 2 units of
		// spacing, and joins list i % 9, so each column is its own list. For example, index 11
		// sits in column 2, row 1.
		int listCount = 9;
		for (int i = 0; i < PlayerController.Instance.Monsters.Inactive.Count; i++)
		{
			if (i >= monsterButtons.Count)
			{
				GameObject buttonObject = Instantiate(MonsterButtonPrefab);
				buttonObject.transform.SetParent(MonsterButtonRoot.transform, false);
				buttonObject.transform.localPosition = new Vector3((i % listCount) * (buttonDimensions.x + 2), -(i / listCount) * (buttonDimensions.y + 2), -0.1f);
				MenuList.AddMenuItem(buttonObject.GetComponent<MenuListItem>(), i % listCount);
				monsterButtons.Add(buttonObject.GetComponent<MonsterButton>());
			}
			monsterButtons[i].SetMonster(PlayerController.Instance.Monsters.Inactive[i], 1);
		}
		// rows holds extra height, not a count. With 10 inactive monsters it is CeilToInt(10 /
		// 9.0) = 2 times (button height + 2). The root moves up by half of that so the panel stays
		// centred.
		float rows = Mathf.CeilToInt(PlayerController.Instance.Monsters.Inactive.Count / (float)listCount) * (buttonDimensions.y + 2);
		Background.dimensions = originBackgroundSize + Vector2.up * rows;
		Root.transform.localPosition = new Vector3(0, rows / 2, 0);
		for (int i = PlayerController.Instance.Monsters.Inactive.Count; i < monsterButtons.Count; i++)
		{
			monsterButtons[i].SetMonster(null, 1);
		}
		UpdateMonsterTooltip();
	}
	public void Close()
	{
		MenuList.Close(true, false);
		Timer.StartTimer(gameObject, 0.1f, CloseFinished);
	}
	protected void CloseFinished()
	{
		foreach (MonsterSummary summary in Summaries)
		{
			summary.Close();
		}
	}
	public void StartMonsterSelection()
	{
		// Selection starts at list 0, index 0, which is the first active summary.
		MenuList.SetSelecting(true, 0.1f);
		MenuList.SelectList(0, false);
		MenuList.SelectByIndex(0, false);
	}
	private void Awake()
	{
		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnItemHovered = OnItemHovered;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
		originBackgroundSize = Background.dimensions;
	}
	private void Start()
	{
		// Each summary joins three neighbouring lists: summaries 0 and 3 join lists 0–2, 1 and 4
		// join lists 3–5, and 2 and 5 join lists 6–8. This makes each summary span the same
		// columns as three grid buttons.
		for (int i = 0; i < 3; i++)
		{
			MenuList.AddMenuItem(Summaries[0].MenuItem, i);
			MenuList.AddMenuItem(Summaries[1].MenuItem, 3 + i);
			MenuList.AddMenuItem(Summaries[2].MenuItem, 6 + i);
			MenuList.AddMenuItem(Summaries[3].MenuItem, i);
			MenuList.AddMenuItem(Summaries[4].MenuItem, 3 + i);
			MenuList.AddMenuItem(Summaries[5].MenuItem, 6 + i);
		}
		monsterButtons = new List<MonsterButton>();

		gameObject.SetActive(false);
	}
	private void Update()
	{

	}
	private void OnItemSelected(MenuListItem item)
	{
		MonsterMenuItem monsterItem = item.GetComponent<MonsterMenuItem>();
		if (UIController.Instance.IngameMenu.BaseMenu.MenuList.CurrentSelected == UIController.Instance.IngameMenu.BaseMenu.MenuItemParty)
		{
			if (selectedMonster != null)
			{
				// Picking the monster already held cancels the swap.
				if (selectedMonster.GetMonster() == monsterItem.GetMonster())
				{
					selectedMonster.SetPreselected(false);
					selectedMonster = null;
				}
				else
				{
					// Swaps the two monsters between the picked slots and animates both. If the
					// second pick is a grid button, the tooltip is refreshed because that button
					// now holds a different monster.
					Monster otherMonster = selectedMonster.GetMonster();
					selectedMonster.SetMonster(monsterItem.GetMonster(), 1, true);
					selectedMonster.SetPreselected(false);
					monsterItem.SetMonster(otherMonster, 1, true);
					OpeningAnim.AnimateElement(selectedMonster.gameObject);
					OpeningAnim.AnimateElement(monsterItem.gameObject);
					selectedMonster = null;
                    var buttonItem = item.GetComponent<MonsterButton>();
                    if (buttonItem != null)
                    {
                        MonsterTooltip.SetMonster(buttonItem.Monster, 1);
                    }
                }
			}
			else
			{
				selectedMonster = monsterItem;
				selectedMonster.SetPreselected(true);
			}
		}
		else
		{
			MenuList.SetLocked(true);
			UIController.Instance.IngameMenu.BaseMenu.MonsterSelected(monsterItem.GetMonster());
		}
	}
	private void OnItemHovered(MenuListItem item)
	{
		MonsterSummary summary = item.GetComponent<MonsterSummary>();
		// Because a summary spans three lists, landing on it from list 4 or 5 jumps to list 3 (4 /
		// 3 * 3 = 3) and passes the current index along.
		if (summary != null && MenuList.CurrentListIndex % 3 != 0)
		{
			MenuList.SelectList(MenuList.CurrentListIndex / 3 * 3, false, MenuList.CurrentIndex);
		}
		UpdateMonsterTooltip();
	}
	private void UpdateMonsterTooltip()
	{
		if (MenuList.CurrentSelected == null)
		{
			return;
		}
		MonsterSummary summary = MenuList.CurrentSelected.GetComponent<MonsterSummary>();
		MonsterButton button = MenuList.CurrentSelected.GetComponent<MonsterButton>();
		if (summary != null)
		{
			// The tooltip's visuals are disabled and its animation closed, and its object is
			// deactivated 0.1 s later.
			if (MonsterTooltipAnim.IsOpen)
			{
				MonsterTooltip.MonsterVisuals.Disable();
				MonsterTooltipAnim.Close(false);
				Timer.StartTimer(MonsterTooltipAnim.gameObject, 0.1f, DisableMonsterTooltip);
			}
		}
		else if (button != null)
		{
			MonsterTooltip.SetMonster(button.Monster, 1);
			if (!MonsterTooltipAnim.IsOpen)
			{
				MonsterTooltipAnim.Open(true);
				// Ends a pending DisableMonsterTooltip, so a quick close followed by an open does
				// not hide the new tooltip.
				Timer.EndTimers(MonsterTooltipAnim.gameObject);
			}
		}
	}
	private void DisableMonsterTooltip()
	{
		MonsterTooltipAnim.gameObject.SetActive(false);
	}
	private void OnSelectionCancelled()
	{
		// The first cancel drops a half-done swap. Only a cancel with no pending swap ends
		// selection and hands input back to the base menu.
		if (selectedMonster != null)
		{
			selectedMonster.SetPreselected(false);
			selectedMonster = null;
		}
		else
		{
			MenuList.SetSelecting(false);
			UIController.Instance.IngameMenu.BaseMenu.MonsterSelectionCancelled();
			if (MonsterTooltipAnim.IsOpen)
			{
				MonsterTooltip.MonsterVisuals.Disable();
				MonsterTooltipAnim.Close(false);
			}
		}
	}
}
