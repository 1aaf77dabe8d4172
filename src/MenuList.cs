/*
 * Lays out menu items as a grid of columns of up to MaxItemsPerList rows, tracks a current column
 * and row, and moves that selection from input every frame. Items go in through AddMenuItem,
 * AddDisplayable or AddTextItem, which pick a column from the running DisplayableItemCount and
 * create columns as needed. Open picks a starting column and row, enables selection and places the
 * items. Update turns Confirm, Cancel and axis input into delegate calls, sounds and selection
 * moves. SelectList and SelectByIndex keep the IsSelected flags and the SelectionView highlight in
 * step, while the static MenuStack holds every menu whose selection is on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuList : MonoBehaviour
{
	/// <summary>
	/// Rows per column; AddMenuItem and GetCurrentListIndex divide by it, so it must not be zero.
	/// </summary>
	public int MaxItemsPerList = 5;

	public bool UseOpeningAnim = true;

	public bool ExpandableItems;

	public bool DisableAtStart;

	public bool DisableSFX;

	public Color GlowingColor = new Color(0.75f, 0.75f, 0.75f, 1f);

	public GameObject MenuItemPrefab;

	[HideInInspector]
	public GameObject RootElement;

	public bool FixedItemPositions;

	/// <summary>
	/// A value of zero or below means no cap; a positive value clamps the size properties and, with
	/// more than three columns, squeezes column spacing in UpdateItemPositions.
	/// </summary>
	public float MaxWidth = -1f;

	public bool SpecialBehaviorOnHorizontalBounds;

	public bool SpecialBehaviorOnVerticalBounds;

	public ItemSelectedFunction OnItemSelected;

	public SelectionCancelledFunction OnSelectionCancelled;

	public ItemHoveredFunction OnItemHovered;

	public OnReachedBoundsFunction OnReachedBounds;

	protected MenuListItem lastSelectedItem;

	/// <summary>
	/// Seconds left before Update turns selection on; while it is positive, IsOpen is true even
	/// though IsSelecting is still false.
	/// </summary>
	protected float selectingDelay;

	/// <summary>
	/// Shared by all instances; SetSelecting(true) adds a menu once and SetSelecting(false) removes
	/// it.
	/// </summary>
	public static List<MenuList> MenuStack = new List<MenuList>();

	public List<List<MenuListItem>> Lists { get; private set; }

	public List<MenuListItem> CurrentList { get; protected set; }

	public bool InputEnabled { get; set; }

	public bool IsSelecting { get; protected set; }

	public bool IsLocked { get; protected set; }

	public int CurrentIndex { get; protected set; }

	public int CurrentListIndex { get; protected set; }

	public SelectionView SelectionView { get; protected set; }

	public int DisplayableItemCount { get; protected set; }

	public int ActiveListCount { get; protected set; }

	public MenuListItem MenuListItemPrefab { get; protected set; }

	public int DefaultListIndex { get; set; }

	public int DefaultItemIndex { get; set; }

	public UIOpeningAnim OpeningAnim { get; protected set; }

	public bool IsOpen => IsSelecting || selectingDelay > 0f;

	/// <summary>
	/// Null when no column is current or CurrentIndex is -1, which SelectNothing sets.
	/// </summary>
	public MenuListItem CurrentSelected
	{
		get
		{
			if (CurrentList != null && CurrentIndex >= 0)
			{
				return CurrentList[CurrentIndex];
			}
			return null;
		}
	}

	/// <summary>
	/// Width is one expanded column plus shrunk ones for the rest, e.g. 3 columns, shrunk 40,
	/// expanded 100 gives 2*40+100 = 180. Height counts only filled rows, capped at
	/// MaxItemsPerList.
	/// </summary>
	public Vector2 CurrentSize
	{
		get
		{
			Vector2 result = default(Vector2);
			result.x = (ActiveListCount - 1) * MenuListItemPrefab.ShrinkedItemSize.x + MenuListItemPrefab.ExpandedItemSize.x;
			if (MaxWidth > 0f)
			{
				result.x = Mathf.Min(result.x, MaxWidth);
			}
			result.y = Mathf.Min(MaxItemsPerList, DisplayableItemCount) * MenuListItemPrefab.ShrinkedItemSize.y;
			return result;
		}
	}

	/// <summary>
	/// Same width as CurrentSize, but height always reserves MaxItemsPerList rows, e.g. 5 rows of
	/// 30 give 150 however many items exist.
	/// </summary>
	public Vector2 TotalSize
	{
		get
		{
			Vector2 result = default(Vector2);
			result.x = (ActiveListCount - 1) * MenuListItemPrefab.ShrinkedItemSize.x + MenuListItemPrefab.ExpandedItemSize.x;
			if (MaxWidth > 0f)
			{
				result.x = Mathf.Min(result.x, MaxWidth);
			}
			result.y = MaxItemsPerList * MenuListItemPrefab.ShrinkedItemSize.y;
			return result;
		}
	}

	/// <summary>
	/// If the default column has nothing selectable, it searches forward for one. Selection is
	/// enabled with animDelay + 0.1, so Update switches it on later. With no items, SelectNothing
	/// turns selection on with the highlight hidden. Items are snapped into place before the
	/// opening animation starts.
	/// </summary>
	public void Open(bool setSelecting = true, float animDelay = 0f)
	{
		SelectionView.Init();
		base.gameObject.SetActive(value: true);
		if (setSelecting)
		{
			if (DisplayableItemCount > 0)
			{
				if (HasListSelectableItems(DefaultListIndex))
				{
					SelectList(DefaultListIndex, animate: false, DefaultItemIndex);
				}
				else
				{
					SelectList(GetNextViableList(DefaultListIndex, 1), animate: false, DefaultItemIndex);
				}
				SetSelecting(selectingEnabled: true, animDelay + 0.1f);
			}
			else
			{
				SelectNothing();
			}
		}
		UpdateItemPositions(animate: false);
		if (UseOpeningAnim)
		{
			OpeningAnim.StartDelay = animDelay;
			OpeningAnim.Open(true);
		}
	}

	/// <summary>
	/// Unlocks first so the items leave their locked state, then disables selection, which also
	/// removes the menu from MenuStack. disableGameObject is only passed to the close animation, so
	/// without it the object stays active.
	/// </summary>
	public void Close(bool animate = true, bool disableGameObject = false)
	{
		if (IsLocked)
		{
			SetLocked(locked: false);
		}
		if (IsSelecting)
		{
			SetSelecting(selectingEnabled: false);
		}
		if (animate && UseOpeningAnim)
		{
			OpeningAnim.Close(disableGameObject);
		}
	}

	/// <summary>
	/// A zero delay enables input and refreshes the highlight at once; a nonzero delay is only
	/// stored, and Update calls back with zero. Either way the menu joins MenuStack now. Disabling
	/// clears CurrentList but keeps CurrentIndex.
	/// </summary>
	public virtual void SetSelecting(bool selectingEnabled, float delay = 0f)
	{
		if (selectingEnabled)
		{
			if (delay == 0f)
			{
				InputEnabled = true;
				IsSelecting = true;
				if (CurrentSelected != null)
				{
					SelectComplete(animate: false);
				}
			}
			else
			{
				selectingDelay = delay;
			}
			if (!MenuStack.Contains(this))
			{
				MenuStack.Add(this);
			}
			return;
		}
		if (CurrentSelected != null)
		{
			CurrentSelected.IsSelected = false;
		}
		SelectionView.SetEnabled(enabled: false);
		CurrentList = null;
		IsSelecting = false;
		MenuStack.Remove(this);
	}

	/// <summary>
	/// Does nothing until Awake has created SelectionView. The current item is skipped so it keeps
	/// its own state, and input is off while locked.
	/// </summary>
	public virtual void SetLocked(bool locked)
	{
		if (!(SelectionView == null))
		{
			SelectionView.SetLocked(locked);
			InputEnabled = !locked;
			IsLocked = locked;
			foreach (List<MenuListItem> list in Lists)
			{
				foreach (MenuListItem item in list)
				{
					if (item != CurrentSelected)
					{
						item.SetLocked(locked);
					}
				}
			}
		}
	}

	/// <summary>
	/// Item objects and columns are kept with their displayables cleared, so later AddDisplayable
	/// calls reuse the slots; the counters restart at column 0.
	/// </summary>
	public void Clear()
	{
		if (OpeningAnim != null)
		{
			OpeningAnim.Clear();
		}
		for (int i = 0; i < Lists.Count; i++)
		{
			foreach (MenuListItem item in Lists[i])
			{
				item.SetDisplayable(null);
			}
		}
		DisplayableItemCount = 0;
		ActiveListCount = 0;
	}

	/// <summary>
	/// Appends an existing item. The default column is DisplayableItemCount / MaxItemsPerList, e.g.
	/// 7 items with 5 per column give column 1. Columns created here are left empty rather than
	/// filled.
	/// </summary>
	public void AddMenuItem(MenuListItem item, int listIndex = -1)
	{
		if (listIndex == -1)
		{
			listIndex = DisplayableItemCount / MaxItemsPerList;
		}
		while (listIndex >= Lists.Count)
		{
			CreateList();
		}
		Lists[listIndex].Add(item);
		DisplayableItemCount++;
		ActiveListCount = Mathf.Max(ActiveListCount, listIndex + 1);
		if (UseOpeningAnim)
		{
			OpeningAnim.Add(item.gameObject, listIndex);
		}
	}

	/// <summary>
	/// Columns created here are filled with prefab instances, so the call writes into an existing
	/// slot. The default row is the count minus the column start, e.g. 7 items in column 1 give row
	/// 7-5 = 2. DisplayableItemCount grows on every call, whichever slot is used.
	/// </summary>
	public MenuListItem AddDisplayable(IMenuListDisplayable displayable, int listIndex = -1, int indexInList = -1)
	{
		if (listIndex == -1)
		{
			listIndex = GetCurrentListIndex();
		}
		while (listIndex >= Lists.Count)
		{
			FillList(CreateList());
		}
		if (indexInList == -1)
		{
			indexInList = DisplayableItemCount - listIndex * MaxItemsPerList;
		}
		MenuListItem menuListItem = Lists[listIndex][indexInList];
		menuListItem.SetDisplayable(displayable);
		DisplayableItemCount++;
		ActiveListCount = Mathf.Max(ActiveListCount, listIndex + 1);
		if (UseOpeningAnim)
		{
			OpeningAnim.Add(menuListItem.gameObject, listIndex);
		}
		return menuListItem;
	}

	/// <summary>
	/// The row is the number of items in the column whose IsSelectable is true, so the new text
	/// lands just after them.
	/// </summary>
	public MenuListItem AddTextItem(string text, int listIndex = -1)
	{
		if (listIndex == -1)
		{
			listIndex = GetCurrentListIndex();
		}
		while (listIndex >= Lists.Count)
		{
			FillList(CreateList());
		}
		int itemCountInList = GetItemCountInList(listIndex);
		MenuListItem menuListItem = Lists[listIndex][itemCountInList];
		menuListItem.SetText(text);
		DisplayableItemCount++;
		ActiveListCount = Mathf.Max(ActiveListCount, listIndex + 1);
		if (UseOpeningAnim)
		{
			OpeningAnim.Add(menuListItem.gameObject, listIndex);
		}
		return menuListItem;
	}

	public int GetItemCountInList(int listIndex)
	{
		int count = 0;
		foreach (MenuListItem item in Lists[listIndex])
		{
			if (item.IsSelectable)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Creates and fills at most one column; the callers' while loops add any further ones.
	/// </summary>
	protected int GetCurrentListIndex()
	{
		int listIndex = DisplayableItemCount / MaxItemsPerList;
		if (listIndex >= Lists.Count)
		{
			FillList(CreateList());
		}
		return listIndex;
	}

	/// <summary>
	/// Lists only exists after this runs, so adding items needs Awake first. SelectionView goes on
	/// RootElement, which defaults to this object. An existing UIOpeningAnim is reused. Without
	/// MenuItemPrefab, MenuListItemPrefab stays null, and the size properties read it.
	/// </summary>
	protected virtual void Awake()
	{
		if (RootElement == null)
		{
			RootElement = base.gameObject;
		}
		Lists = new List<List<MenuListItem>>();
		if (UseOpeningAnim)
		{
			OpeningAnim = base.gameObject.GetComponent<UIOpeningAnim>();
			if (OpeningAnim == null)
			{
				OpeningAnim = base.gameObject.AddComponent<UIOpeningAnim>();
			}
			OpeningAnim.RootElement = base.gameObject;
		}
		SelectionView = RootElement.AddComponent<SelectionView>();
		SelectionView.GlowingColor = GlowingColor;
		if (MenuItemPrefab != null)
		{
			MenuListItemPrefab = MenuItemPrefab.GetComponent<MenuListItem>();
		}
	}

	/// <summary>
	/// Deactivating here comes after Awake, so Lists already exists for later adds.
	/// </summary>
	protected virtual void Start()
	{
		if (GameController.Instance != null)
		{
			SelectionView.Init();
		}
		if (DisableAtStart)
		{
			base.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// The countdown calls SetSelecting(true) with no delay once it drops to zero or below. Confirm
	/// on a null or disabled item falls through to navigation in the same frame, while Cancel
	/// returns. CurrentIndex -1 blocks navigation. The vertical axis is negated, so a positive axis
	/// value moves toward lower row indices.
	/// </summary>
	protected virtual void Update()
	{
		if (selectingDelay > 0f)
		{
			selectingDelay -= Time.deltaTime;
			if (selectingDelay <= 0f)
			{
				SetSelecting(selectingEnabled: true);
			}
		}
		if (!IsSelecting || !InputEnabled)
		{
			return;
		}
		if (InputController.Instance.GetKeyDown(EInputType.Confirm))
		{
			if (CurrentSelected != null && !CurrentSelected.IsDisabled)
			{
				ItemSelected(CurrentSelected);
				return;
			}
		}
		else if (InputController.Instance.GetKeyDown(EInputType.Cancel))
		{
			SelectionCancelled();
			return;
		}
		if (CurrentIndex == -1)
		{
			return;
		}
		int verticalAxisContinuous = -InputController.Instance.GetVerticalAxisContinuous();
		if (verticalAxisContinuous != 0)
		{
			ChangeSelectionVertically(verticalAxisContinuous);
		}
		int horizontalAxisContinuous = InputController.Instance.GetHorizontalAxisContinuous();
		if (horizontalAxisContinuous != 0)
		{
			ChangeSelectionHorizontaly(horizontalAxisContinuous);
		}
	}

	protected virtual void ItemSelected(MenuListItem item)
	{
		if (OnItemSelected != null)
		{
			OnItemSelected(item);
		}
		if (!DisableSFX)
		{
			// An empty placeholder (DisplayWhenEmpty, no displayable, empty text) plays the cancel
			// sound instead of confirm; the delegate has already run either way.
			if (item.DisplayWhenEmpty && item.Displayable == null && item.Text != null && item.Text.text == string.Empty)
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
			}
			else
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
			}
		}
	}

	protected virtual void SelectionCancelled()
	{
		if (OnSelectionCancelled != null)
		{
			OnSelectionCancelled();
		}
		if (!DisableSFX)
		{
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuCancel);
		}
	}

	/// <summary>
	/// GetNextViableIndex wraps, so a wrap shows as a step against dir or no move. For example, row
	/// 4 of 5 with dir 1 goes to 0, and Sign(-4) = -1 differs from 1. Mathf.Sign gives 1 for zero,
	/// hence the separate equality test. With SpecialBehaviorOnVerticalBounds, OnReachedBounds gets
	/// -dir instead of wrapping.
	/// </summary>
	protected virtual void ChangeSelectionVertically(int dir)
	{
		int nextViableIndex = GetNextViableIndex(CurrentIndex, dir);
		if ((Mathf.Sign(nextViableIndex - CurrentIndex) != dir || nextViableIndex == CurrentIndex) && SpecialBehaviorOnVerticalBounds)
		{
			OnReachedBounds(-dir);
			return;
		}
		if (nextViableIndex != CurrentIndex)
		{
			SelectByIndex(nextViableIndex, animate: true);
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate);
		}
	}

	/// <summary>
	/// Same wrap check as the vertical case, but OnReachedBounds gets dir unchanged, and items are
	/// moved again only when ExpandableItems is set.
	/// </summary>
	protected virtual void ChangeSelectionHorizontaly(int dir)
	{
		int nextViableList = GetNextViableList(CurrentListIndex, dir);
		if ((Mathf.Sign(nextViableList - CurrentListIndex) != dir || nextViableList == CurrentListIndex) && SpecialBehaviorOnHorizontalBounds)
		{
			OnReachedBounds(dir);
			return;
		}
		if (nextViableList != CurrentListIndex)
		{
			SelectList(nextViableList, animate: true);
			GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXMenuNavigate);
			if (ExpandableItems)
			{
				UpdateItemPositions(animate: true);
			}
		}
	}

	/// <summary>
	/// Centres all active columns around x = 0 and rows around y = 0. Example without MaxWidth: 3
	/// columns, shrunk 40, expanded 100, current 1 give rowWidth 180 and step 40. Column 0 lands at
	/// -90+0+20 = -70, column 1 at 0 and column 2 at 90-0-20 = 70.
	/// </summary>
	public void UpdateItemPositions(bool animate)
	{
		if (FixedItemPositions)
		{
			return;
		}
		for (int i = 0; i < ActiveListCount; i++)
		{
			for (int j = 0; j < Lists[i].Count; j++)
			{
				MenuListItem menuListItem = Lists[i][j];
				bool expanded = i == CurrentListIndex;
				menuListItem.SetExpanded(expanded || !ExpandableItems, animate);
				Vector3 localPosition = menuListItem.transform.localPosition;
				float columnStep = menuListItem.ShrinkedItemSize.x;
				float rowWidth = menuListItem.ExpandedItemSize.x + (ActiveListCount - 1) * menuListItem.ShrinkedItemSize.x;
				// The step shrinks so the expanded column and its full-width neighbours fit: one
				// neighbour at an edge, two otherwise. For example MaxWidth 250, 6 columns,
				// current 2: (250-100-80)/(6-1-2) ≈ 23.33.
				if (MaxWidth > 0f && ActiveListCount > 3)
				{
					rowWidth = Mathf.Min(MaxWidth, rowWidth);
					int fullNeighbourCount = ((CurrentListIndex == 0 || CurrentListIndex + 1 == ActiveListCount) ? 1 : 2);
					columnStep = Mathf.Min(columnStep, (MaxWidth - menuListItem.ExpandedItemSize.x - menuListItem.ShrinkedItemSize.x * fullNeighbourCount) / (ActiveListCount - 1 - fullNeighbourCount));
				}
				Vector3 targetPosition;
				if (expanded)
				{
					targetPosition.x = (CurrentListIndex - (ActiveListCount - 1) / 2f) * columnStep;
					// An edge column is shifted outward by half the gap between shrunk width and
					// step, e.g. (40-23.33)/2 ≈ 8.33.
					if (CurrentListIndex == 0)
					{
						targetPosition.x -= (menuListItem.ShrinkedItemSize.x - columnStep) / 2f;
					}
					else if (CurrentListIndex + 1 == ActiveListCount)
					{
						targetPosition.x += (menuListItem.ShrinkedItemSize.x - columnStep) / 2f;
					}
				}
				else if (i < CurrentListIndex)
				{
					targetPosition.x = (0f - rowWidth) / 2f + i * columnStep + 0.5f * menuListItem.ShrinkedItemSize.x;
				}
				else
				{
					float columnsAfter = ActiveListCount - i - 1;
					targetPosition.x = rowWidth / 2f - columnsAfter * columnStep - 0.5f * menuListItem.ShrinkedItemSize.x;
				}
				targetPosition.x = Mathf.RoundToInt(targetPosition.x);
				// Row 0 sits at the top: with 5 rows it is 2 rows above centre. The z value gives
				// each column a slightly different depth.
				targetPosition.y = ((MaxItemsPerList - 1) / 2f - j) * menuListItem.ExpandedItemSize.y;
				targetPosition.z = -0.1f + i * 0.001f;
				if (animate)
				{
					PositionTween.StartTween(menuListItem.gameObject, localPosition, targetPosition, 0.08f);
				}
				else
				{
					menuListItem.transform.localPosition = targetPosition;
				}
			}
		}
	}

	public List<MenuListItem> CreateList()
	{
		List<MenuListItem> list = new List<MenuListItem>();
		Lists.Add(list);
		return list;
	}

	/// <summary>
	/// Instances are parented to RootElement keeping their local transform, and each starts with no
	/// displayable.
	/// </summary>
	public void FillList(List<MenuListItem> list)
	{
		for (int i = 0; i < MaxItemsPerList; i++)
		{
			GameObject itemObject = UnityEngine.Object.Instantiate(MenuItemPrefab);
			itemObject.transform.SetParent(RootElement.transform, worldPositionStays: false);
			MenuListItem item = itemObject.GetComponent<MenuListItem>();
			list.Add(item);
			item.SetDisplayable(null);
		}
	}

	/// <summary>
	/// The old item is deselected and kept in lastSelectedItem. An empty column keeps CurrentIndex
	/// unchanged. A valid itemIndex is used even if that item is not selectable.
	/// </summary>
	public void SelectList(int listIndex, bool animate = false, int itemIndex = -1)
	{
		if (CurrentList != null && CurrentIndex < CurrentList.Count && CurrentSelected != null)
		{
			CurrentSelected.IsSelected = false;
			lastSelectedItem = CurrentSelected;
		}
		CurrentList = Lists[listIndex];
		CurrentListIndex = listIndex;
		if (CurrentList.Count <= 0)
		{
			return;
		}
		if (itemIndex >= 0 && itemIndex < Lists[listIndex].Count)
		{
			SelectByIndex(itemIndex, animate);
		}
		else if (!HasValidItems())
		{
			SelectNothing();
		}
		else
		{
			// Prefers the same row, searching toward the column's middle. For example, with 5 rows
			// and CurrentIndex 3 (3 >= 2) it tries 3, then 2, 1 and so on.
			int index = ((CurrentIndex >= CurrentList.Count / 2) ? GetNextViableIndex(CurrentIndex + 1, -1) : GetNextViableIndex(CurrentIndex - 1, 1));
			SelectByIndex(index, animate);
		}
	}

	/// <summary>
	/// CurrentIndex -1 makes CurrentSelected null, so SetSelecting skips SelectComplete and Update
	/// skips navigation.
	/// </summary>
	public void SelectNothing()
	{
		CurrentIndex = -1;
		SetSelecting(selectingEnabled: true);
		SelectionView.SetEnabled(enabled: false);
	}

	protected bool HasValidItems()
	{
		for (int i = 0; i < CurrentList.Count; i++)
		{
			if (CurrentList[i].IsSelectable)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Wraps at both ends and skips columns with nothing selectable. It also skips a column whose
	/// item at CurrentIndex is already the current selection.
	/// </summary>
	public int GetNextViableList(int listIndex, int dir)
	{
		int nextListIndex = listIndex + dir;
		if (nextListIndex < 0)
		{
			nextListIndex = Lists.Count - 1;
		}
		else if (nextListIndex >= Lists.Count)
		{
			nextListIndex = 0;
		}
		bool hasSelectable = HasListSelectableItems(nextListIndex);
		bool isCurrentSelection = hasSelectable && nextListIndex != CurrentListIndex && Lists[nextListIndex].Count > CurrentIndex && CurrentSelected == Lists[nextListIndex][CurrentIndex];
		if (hasSelectable && !isCurrentSelection)
		{
			return nextListIndex;
		}
		return GetNextViableList(nextListIndex, dir);
	}

	protected bool HasListSelectableItems(int listIndex)
	{
		foreach (MenuListItem item in Lists[listIndex])
		{
			if (item.IsSelectable)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Wraps within CurrentList, e.g. origin 4 of 5 with direction 1 gives 0. It can return the
	/// origin when that is the only selectable row.
	/// </summary>
	public int GetNextViableIndex(int originIndex, int direction)
	{
		int nextIndex = originIndex + direction;
		if (nextIndex >= CurrentList.Count)
		{
			nextIndex = 0;
		}
		else if (nextIndex < 0)
		{
			nextIndex = CurrentList.Count - 1;
		}
		if (CurrentList[nextIndex].IsSelectable)
		{
			return nextIndex;
		}
		return GetNextViableIndex(nextIndex, direction);
	}

	/// <summary>
	/// Matches by ==; the first match wins, and no match leaves the selection as it was.
	/// </summary>
	public void SelectDisplayable(IMenuListDisplayable displayable, bool animate = false)
	{
		foreach (List<MenuListItem> list in Lists)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Displayable == displayable)
				{
					SelectList(Lists.IndexOf(list), animate, i);
					return;
				}
			}
		}
	}

	/// <summary>
	/// With no current column it falls back to column 0 without changing CurrentListIndex. The
	/// highlight moves only while selecting; otherwise a later SetSelecting(true) applies it.
	/// </summary>
	public virtual void SelectByIndex(int index, bool animate = false)
	{
		if (CurrentList == null)
		{
			CurrentList = Lists[0];
		}
		if (CurrentIndex < CurrentList.Count && CurrentSelected != null)
		{
			CurrentSelected.IsSelected = false;
		}
		CurrentList[index].IsSelected = true;
		CurrentIndex = index;
		if (IsSelecting)
		{
			SelectComplete(animate);
		}
	}

	public void SetPosition(Vector3 pos)
	{
		base.gameObject.transform.localPosition = pos;
		if (UseOpeningAnim)
		{
			// Keeps the opening animation's rest position in step with the new position.
			OpeningAnim.OriginalRootPos = pos;
		}
	}

	private void SelectComplete(bool animate)
	{
		if (OnItemHovered != null)
		{
			OnItemHovered(CurrentSelected);
		}
		SelectionView.SetTarget(CurrentSelected, animate);
		SelectionView.ResetAnim();
	}

	/// <summary>
	/// If nothing is left, it selects nothing. If the current column is past the active ones, it
	/// moves to the last item, e.g. 7 items with 5 per column give row (7-1)%5 = 1. If the current
	/// item is not selectable, it steps upward with wrap.
	/// </summary>
	public void ValidateCurrentSelected()
	{
		if (DisplayableItemCount == 0)
		{
			SelectNothing();
		}
		else if (CurrentListIndex >= ActiveListCount)
		{
			SelectList(ActiveListCount - 1, animate: false, (DisplayableItemCount - 1) % MaxItemsPerList);
			UpdateItemPositions(animate: false);
		}
		else if (!CurrentSelected.IsSelectable)
		{
			SelectByIndex(GetNextViableIndex(CurrentIndex, -1));
		}
	}

	public delegate void ItemHoveredFunction(MenuListItem item);

	public delegate void ItemSelectedFunction(MenuListItem item);

	/// <summary>
	/// Horizontal moves pass their direction and vertical moves the negated one.
	/// </summary>
	public delegate void OnReachedBoundsFunction(int direction);

	public delegate void SelectionCancelledFunction();
}
