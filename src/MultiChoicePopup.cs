/*
 * A modal list of text options that reports the chosen index through a callback. Open rebuilds the
 * MenuList, sizes the items, background and header to the widest option, starts a cinematic and
 * opens the list. The MenuList callbacks wired in Start then pass the selected index, or -1 on an
 * allowed cancel, to the delegate before the popup closes.
 */
using UnityEngine;

public class MultiChoicePopup : MonoBehaviour
{
	public delegate void ConfirmDelegate(int selectedOption);
	
	public MenuList MenuList;
	public tk2dSlicedSprite Background;
	public tk2dTiledSprite Header;
	public tk2dTextMesh Title;
	
	protected ConfirmDelegate confirmDelegate;
	protected bool allowCancel;
	
	public static MultiChoicePopup Instance { get { return UIController.Instance.MultiChoicePopup; } }
	
	public void Start()
	{
		gameObject.SetActive(false);
		MenuList.OnItemSelected = OnItemSelected;
		MenuList.OnSelectionCancelled = OnSelectionCancelled;
	}
	
	public void Open(bool allowCancel, ConfirmDelegate confirmDelegate, string title, params string[] options)
	{
		this.allowCancel = allowCancel;
		this.confirmDelegate = confirmDelegate;
		
		Title.text = title;
		
		MenuList.Clear();
		
		// 74 is the minimum item width; a wider option widens all items.
		float maxX = 74;
		foreach (string entry in options)
		{
			MenuListItem item = MenuList.AddTextItem(entry);
			item.SetDisabled(false);
			maxX = Mathf.Max(maxX, item.Text.GetEstimatedMeshBoundsForString(entry).size.x);
		}
		for (int i = 0; i < MenuList.DisplayableItemCount; ++i)
		{
			// Only the displayable items of the first list are resized.
			MenuList.Lists[0][i].Background.dimensions = new Vector2(maxX + 6, 16);
			MenuList.Lists[0][i].ExpandedItemSize = new Vector2(maxX + 8, 18);
		}
		
		gameObject.SetActive(true);
		GameController.Instance.GameState.StartCinematic(this, false);
		
		Utils.AdjustSizeToMenu(MenuList, Background, Header);
		// The height is 32 plus 18 per visible item, so 3 options give 86.
		Background.dimensions = new Vector2(maxX + 20, 32 + MenuList.DisplayableItemCount * 18);
		// Each item short of MaxItemsPerList moves the list 9 units down; with a maximum of 5 and
		// 3 shown, it moves 18.
		MenuList.RootElement.transform.localPosition = new Vector3(0, -10, -0.1f) + Vector3.down * (MenuList.MaxItemsPerList - MenuList.DisplayableItemCount) * 9;
		Header.dimensions = new Vector2(Background.dimensions.x - 6, Header.dimensions.y);
		Header.transform.localPosition = Header.transform.localPosition.VectorChangeY(MenuList.DisplayableItemCount * 9 + 2);
		
		MenuList.Open(true);
	}
	
	public void Close()
	{
		GameController.Instance.GameState.EndCinematic(this);
		MenuList.Close(true);
	}
	
	protected void OnItemSelected(MenuListItem menuItem)
	{
		if (confirmDelegate != null)
		{
			// CurrentIndex is read before Close, while the selection still stands.
			confirmDelegate(MenuList.CurrentIndex);
		}
		Close();
	}
	
	protected void OnSelectionCancelled()
	{
		// When cancel is not allowed, the cancel input does nothing and the popup stays open.
		if (allowCancel)
		{
			if (confirmDelegate != null)
			{
				confirmDelegate(-1);
			}
			Close();
		}
	}
}
