/*
 * On-screen keyboard for entering a name. Start places the character keys in ten lists by index
 * modulo 10, adds a shift, space, backspace and confirm row spread over the same ten lists, then
 * hides the menu until Open. MenuItemSelected appends the key's text, toggles case, deletes, or
 * asks for confirmation, and ConfirmNaming passes the name to the delegate given to Open. Update
 * redraws the name every frame with a blinking cursor and keeps it centred.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameMenu : MonoBehaviour
{
    // components
    public tk2dTextMesh Header;
    public tk2dTextMesh Name;
    public List<MenuListItem> CharacterKeys;
    public MenuListItem ShiftKey;
    public MenuListItem SpaceKey;
    public MenuListItem BackspaceKey;
    public MenuListItem ConfirmKey;
    public MenuList MenuList;
    public GameObject PlayerSprite;
    public tk2dTextMesh InvisibleTestText;

    /// <summary>
    /// MaxCharacters caps the character count, and MaxNameLength caps the estimated width measured
    /// with InvisibleTestText; a new character is refused when either limit is reached.
    /// </summary>
    public int MaxCharacters = 15;
    public int MaxNameLength = 80;

    public delegate void ConfirmNameDelegate(string name);

    //protecteds
    protected ConfirmNameDelegate onConfirmName;
    protected string currentName;
    protected Vector3 originalNamePos;
    /// <summary>
    /// Starts true so the first letter is upper case. It is set false after the first character and
    /// true again when the name is emptied.
    /// </summary>
    protected bool IsShiftPressed = true;

    void Awake()
    {
        MenuList.OnItemSelected = MenuItemSelected;
        MenuList.OnSelectionCancelled = MenuSelectionCancelled;

        originalNamePos = Name.transform.localPosition;
    }
    void Start()
    {
        // add menu items
        for (int i = 0; i < CharacterKeys.Count; i++)
        {
            MenuList.AddMenuItem(CharacterKeys[i], i % 10);
        }
        MenuList.AddMenuItem(ShiftKey, 0);
        MenuList.AddMenuItem(SpaceKey, 1);
        // Space is added to lists 1 to 5 and Confirm to lists 7 to 9, so each wide key can be
        // reached from any of those lists.
        MenuList.AddMenuItem(SpaceKey, 2);
        MenuList.AddMenuItem(SpaceKey, 3);
        MenuList.AddMenuItem(SpaceKey, 4);
        MenuList.AddMenuItem(SpaceKey, 5);
        MenuList.AddMenuItem(BackspaceKey, 6);
        MenuList.AddMenuItem(ConfirmKey, 7);
        MenuList.AddMenuItem(ConfirmKey, 8);
        MenuList.AddMenuItem(ConfirmKey, 9);

        gameObject.SetActive(false);
    }

    public void Open(string headline, string defaultName, ConfirmNameDelegate onConfirmName, bool isPlayerName = false)
    {
        this.onConfirmName = onConfirmName;
        currentName = defaultName;

        Header.text = headline;
        // Confirm stays disabled while the name is empty; it is rechecked after every edit.
        ConfirmKey.SetDisabled(currentName.Length == 0);

        MenuList.DefaultListIndex = 7;
        MenuList.Open();
        MenuList.SelectByIndex(3);

        PlayerSprite.SetActive(isPlayerName);

        UIController.Instance.ShadeLayer.Show(gameObject);
    }

    protected void Close()
    {
        MenuList.Close(animate: true);
        UIController.Instance.ShadeLayer.Hide(gameObject);
    }

    void MenuItemSelected(MenuListItem menuItem)
    {
        if (menuItem == ShiftKey)
        {
            IsShiftPressed = !IsShiftPressed;
            UpdateShiftState();

            return;
        }
        if (menuItem == BackspaceKey)
        {
            MenuSelectionCancelled();
            return;
        }
        if (menuItem == ConfirmKey)
        {
            MenuList.SetLocked(true);

            // Each "^" is doubled only in the text shown in the popup; currentName itself is
            // unchanged.
            PopupController.Instance.ShowRequest(Utils.LOCA("Confirm", ELoca.UI),
                string.Format(Utils.LOCA("Name {0}?", ELoca.UI), GameDefines.FormatTextAsInfo(currentName.Replace("^", "^^"))),
                ConfirmNaming, CancelNaming);

            return;
        }

        //check string limit
        if (currentName.Length >= MaxCharacters)
            return;

        // Width is measured on the current name, before the new character is added, so a name at
        // width 79 of 80 still accepts one more character.
        if (InvisibleTestText.GetEstimatedMeshBoundsForString(currentName).size.x >= MaxNameLength)
        {
            return;
        }
        // add letter
        if (menuItem == SpaceKey)
        {
            currentName = currentName + " ";
        }
        else
        {
            // The key's text already carries the case that UpdateShiftState applied.
            currentName = currentName + menuItem.Text.text;
        }

        if (currentName.Length == 1)
        {
            IsShiftPressed = false;
            UpdateShiftState();
        }

        ConfirmKey.SetDisabled(currentName.Length == 0);
    }

    protected void ConfirmNaming()
    {
        onConfirmName(currentName);
        Close();
    }
    protected void CancelNaming()
    {
        MenuList.SetLocked(false);
    }

    protected void UpdateShiftState()
    {
        foreach (MenuListItem menuEntry in CharacterKeys)
        {
            string text = menuEntry.Text.text;
            if (text == "." || text == "-" || text == "_" || text == "^")
                continue;

            if (IsShiftPressed)
            {
                menuEntry.Text.text = text.ToUpper();
            }
            else
            {
                menuEntry.Text.text = text.ToLower();
            }
        }
    }


    void Update()
    {
        // The cursor toggles each third of a second: (int)(t * 3) is even for t in [0, 1/3), odd
        // in [1/3, 2/3), and so on. It is omitted once MaxCharacters is reached.
        Name.text = currentName + (((int)(Time.timeSinceLevelLoad * 3.0f) % 2 == 0) && currentName.Length < MaxCharacters ? "_" : string.Empty);
        Vector3 curPosition = originalNamePos;
        // Centres using the width of the name without the cursor, so the blinking cursor does not
        // shift the text.
        curPosition.x = -Mathf.Round(Name.GetEstimatedMeshBoundsForString(currentName).size.x / 2.0f);
        Name.transform.localPosition = curPosition;

    }

    /// <summary>
    /// Both the backspace key and cancelling land here. With an empty name nothing happens and the
    /// menu stays open.
    /// </summary>
    void MenuSelectionCancelled()
    {
        //delete last char
        if (currentName.Length > 0)
        {
            currentName = currentName.Substring(0, currentName.Length - 1);
            if (currentName.Length == 0)
            {
                //case: start with uppercase
                IsShiftPressed = true;
                UpdateShiftState();
            }
            ConfirmKey.SetDisabled(currentName.Length == 0);
        }
    }
}
