/*
 * Modal list of text options. Open fills the MenuList, selects startIndex by splitting it into a
 * list and row, and sizes the background to fit. Selecting closes the popup and passes the flat
 * index to the options menu; cancelling passes -1.
 */
using System.Collections.Generic;
using UnityEngine;


public class OptionPopup : MonoBehaviour
{
    public MenuList MenuList;

    public bool IsOpen
    {
        get; protected set; }

    public tk2dTiledSprite Header;
    public tk2dTextMesh HeaderText;
    public tk2dSlicedSprite Background;

    void Start()
    {
        gameObject.SetActive(false);
        MenuList.OnItemSelected += OnItemSelected;
        MenuList.OnSelectionCancelled += OnSelectionCancelled;
    }

    public void Open(List<string> options, string caption, int startIndex)
    {
        // A second Open while the popup is already open is ignored, including its options and
        // caption.
        if (IsOpen)
        {
            return;
        }
        gameObject.SetActive(true);
        IsOpen = true;
        HeaderText.text = caption;
        MenuList.Clear();
        UIController.Instance.ShadeLayer.Show(gameObject);

        foreach (string item in options)
        {
            MenuList.AddTextItem(item);
        }

        MenuList.Open();
        // With 8 items per list, startIndex 10 selects list 1, row 2; OnItemSelected rebuilds the
        // same flat index as 2 + 1 * 8.
        MenuList.SelectList(startIndex / MenuList.MaxItemsPerList, false, startIndex % MenuList.MaxItemsPerList);

        Utils.AdjustSizeToMenu(MenuList, Background, Header);

    }
    public void Close()
    {
        MenuList.Close(animate: true);
        IsOpen = false;
        UIController.Instance.ShadeLayer.Hide(gameObject);
    }

    protected void OnItemSelected(MenuListItem menuItem)
    {
        Close();

        UIController.Instance.OptionsMenu.OnOptionPopupSelected(MenuList.CurrentIndex + MenuList.CurrentListIndex * MenuList.MaxItemsPerList);
    }

    protected void OnSelectionCancelled()
    {
        Close();
        UIController.Instance.OptionsMenu.OnOptionPopupSelected(-1);
    }
}
