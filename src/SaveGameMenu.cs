/*
 * Lists save slots, either for loading or for choosing where a new game goes. Slot files are read
 * at start-up, and a chosen slot is routed either to a scene load or to new-game setup.
 * InitSavegames must run first: it creates one menu row per slot, hooks up the list callbacks and
 * fills each SaveGameSlot from Savegame1.dat, Savegame2.dat and so on, leaving a slot empty when
 * its file is missing or unreadable. Open decides which rows are selectable, and slotToBeLoaded,
 * set on selection, carries the chosen index through the popup, the name menu and the timed
 * transitions that follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveGameMenu : MonoBehaviour {
    public tk2dTextMesh HeaderText;
    public MenuList MenuList;
    public MainMenu MainMenu;

    protected bool isNewGame;
    protected int slotToBeLoaded;

    /// <summary>
    /// Open and OnItemHovered index slots by page; Open assumes three rows per page.
    /// </summary>
    public int SaveGameSlotCount = 9;

    /// <summary>
    /// Index i corresponds to the file Savegame(i + 1).dat.
    /// </summary>
    protected List<SaveGameSlot> saveGameSlots = new List<SaveGameSlot>();

    /// <summary>
    /// Becomes true once at least one file deserializes successfully.
    /// </summary>
    public bool HasSavegames {
        get;
        protected set;
    }

    public void InitSavegames() {
        base.gameObject.SetActive(false);

        for (int i = 0; i < this.SaveGameSlotCount; i++) {
            MenuListItem item = this.MenuList.AddDisplayable(null);
            this.saveGameSlots.Add(item.GetComponent<SaveGameSlot>());
        }

        this.MenuList.OnItemHovered = new MenuList.ItemHoveredFunction(this.OnItemHovered);
        this.MenuList.OnItemSelected = new MenuList.ItemSelectedFunction(this.OnItemSelected);
        this.MenuList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(this.OnSelectionCancelled);
        this.HasSavegames = false;

        for (int i = 0; i < this.SaveGameSlotCount; i++) {
            // Each slot has its own try block, so one bad file does not stop the rest from
            // loading.
            try {
                string filePath = SaveGameManager.Instance.GetSavegamePath("Savegame" + (i + 1) + ".dat");

                if (File.Exists(filePath)) {
                    this.LoadSavegame(filePath, i);
                } else {
                    this.saveGameSlots[i].SetData(null);
                }
            } catch (Exception e) {
                Debug.Log("InitSavegames exception: " + e.ToString());
                this.saveGameSlots[i].SetData(null);
            }
        }
    }

    /// <summary>
    /// Deserialization errors are caught here. An error opening the file reaches the catch in
    /// InitSavegames instead. Either way the slot is left empty.
    /// </summary>
    protected void LoadSavegame(string fileName, int slot) {
        BinaryFormatter bf = SaveGameManager.Instance.CreateBinaryFormatter();

        using (FileStream saveGameFile = new FileStream(fileName, FileMode.Open)) {
            try {
                SaveGameData savegame = (SaveGameData)bf.Deserialize(saveGameFile);
                this.saveGameSlots[slot].SetData(savegame);
                this.HasSavegames = true;
            } catch (Exception e) {
                Debug.Log("InitSavegames exception: " + e.ToString());
                this.saveGameSlots[slot].SetData(null);
            }
        }
    }

    /// <summary>
    /// For a new game every slot is selectable; for loading, only slots with data are. The first
    /// selectable index picks the page and the row, so index 4 gives page 1, row 1. If none is
    /// selectable, first_selectable stays -1, which gives page 0 and row -1 under C# integer
    /// division.
    /// </summary>
    public void Open(bool newGame) {
        this.isNewGame = newGame;
        int index = 0;
        int first_selectable = -1;

        foreach (SaveGameSlot i in this.saveGameSlots) {
            i.MenuListItem.IsSelectable = (i.SaveData != null || newGame);

            if (i.MenuListItem.IsSelectable && first_selectable == -1) {
                first_selectable = index;
            }

            index++;
        }

        this.HeaderText.text = newGame ? Utils.LOCA("Select save slot", ELoca.UI) : Utils.LOCA("Load Game", ELoca.UI);
        this.MenuList.Open(true);
        this.MenuList.SelectList(first_selectable / 3, false, -1);
        this.MenuList.SelectByIndex(first_selectable % 3, false);
    }

    private void Close() {
        this.MenuList.Close(true, true);
    }

    /// <summary>
    /// Starting a new game over existing data asks first; the list stays locked while the popup is
    /// up, and declining unlocks it. Loading fades to black and calls LoadGame after 1 second.
    /// </summary>
    private void OnItemSelected(MenuListItem item) {
        SaveGameSlot saveGameSlot = item.GetComponent<SaveGameSlot>();
        this.slotToBeLoaded = this.saveGameSlots.IndexOf(saveGameSlot);

        if (this.isNewGame) {
            if (saveGameSlot.SaveData != null) {
                PopupController.Instance.ShowRequest(Utils.LOCA("Delete?", ELoca.UI), Utils.LOCA("Delete existing progress?", ELoca.UI), new PopupController.PopupDelegate(this.StartNewGame), new PopupController.PopupDelegate(this.OnNewGameCancelled));
                this.MenuList.SetLocked(true);
            } else {
                this.StartNewGame();
            }
        } else {
            Timer.StartTimer(this.MainMenu.gameObject, 1f, new Timer.TimeoutFunction(this.LoadGame));
            OverlayController.Instance.StartFadeOut(Color.black, 1f);
            this.Close();
            this.MainMenu.MenuList.Close(true, false);
        }
    }

    /// <summary>
    /// Expands every slot on the current page (index / MaxItemsPerList equals CurrentListIndex) and
    /// highlights only the hovered one. Example: with 3 per page, slot 5 is on page 1.
    /// </summary>
    private void OnItemHovered(MenuListItem item) {
        foreach (SaveGameSlot i in this.saveGameSlots) {
            i.SetSelected(false);
            i.SetExpanded(this.saveGameSlots.IndexOf(i) / this.MenuList.MaxItemsPerList == this.MenuList.CurrentListIndex);
        }

        SaveGameSlot saveGameSlot = item.GetComponent<SaveGameSlot>();
        saveGameSlot.SetSelected(true);
    }

    private void LoadGame() {
        SceneManager.UnloadSceneAsync("MainMenu");
        this.HideGameVersion();
        // Reads the data cached in the slot at start-up rather than rereading the file.
        SaveGameManager.Instance.LoadSaveGame(this.saveGameSlots[this.slotToBeLoaded].SaveData, this.slotToBeLoaded);
    }

    /// <summary>
    /// Keeps the list locked while the name menu is open.
    /// </summary>
    private void StartNewGame() {
        this.MenuList.SetLocked(true);
        this.HideGameVersion();
        UIController.Instance.NameMenu.Open(Utils.LOCA("Name your character", ELoca.UI), string.Empty, new NameMenu.ConfirmNameDelegate(this.ConfirmHeroName), true);
    }

    private void HideGameVersion() {
        if (!GameController.IsTestVersion) {
            UIController.Instance.VersionString.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the name, then uses the same 1-second fade and timer as loading.
    /// </summary>
    private void ConfirmHeroName(string name) {
        PlayerController.Instance.PlayerName = name;
        this.Close();
        this.MainMenu.MenuList.Close(true, false);
        Timer.StartTimer(this.MainMenu.gameObject, 1f, new Timer.TimeoutFunction(this.StartNewGameTransition));
        OverlayController.Instance.StartFadeOut(Color.black, 1f);
    }

    private void StartNewGameTransition() {
        SceneManager.UnloadSceneAsync("MainMenu");
        // Records the chosen slot before the starting area loads.
        SaveGameManager.Instance.SaveGameSlot = this.slotToBeLoaded;
        GameController.Instance.LoadStartingArea();
    }

    private void OnNewGameCancelled() {
        this.MenuList.SetLocked(false);
    }

    /// <summary>
    /// Closes this list and hands control back to the main menu.
    /// </summary>
    private void OnSelectionCancelled() {
        Close();
        MainMenu.ReturnFromSubMenu();
    }
}
