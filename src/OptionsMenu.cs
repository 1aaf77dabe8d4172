/*
 * Drives the options screen as three linked menu lists: a category bar, the option rows of the
 * chosen category, and a footer with back, undo and defaults. Hovering a category rebuilds the
 * rows, either from OptionsManager values or, for input, from the first player's keyboard map.
 * Most changes finish by calling RefreshPage to redraw the rows. Value rows change with Left and
 * Right in Update, list rows open OptionPopup, and key rows hand off to Rewired's InputMapper,
 * whose mapped, stopped and conflict events come back here. Closing is refused while an action
 * lacks a key; otherwise settings are applied and saved.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Rewired;

public class OptionsMenu : MonoBehaviour {
    [Serializable]
    public struct AssignableInputPair {
        public EInputType Input1;
        public EInputType Input2;
    }

    public MenuList CategoryMenu;
    public MenuList FooterMenu;
    public MenuList BaseOptions;
    public MenuList Captions;
    public MenuListItem GameplayCategory;
    public MenuListItem InputCategory;
    public MenuListItem AudioCategory;
    public MenuListItem VideoCategory;
    public MenuListItem BackButton;
    public MenuListItem UndoButton;
    public MenuListItem DefaultsButton;
    public UIOpeningAnim OpeningAnim;
    public GameObject ValueSlider;
    public MainMenu MainMenu { get; set; }
    public GameObject InputPopup;
    public List<OptionsMenu.AssignableInputPair> AssignableInputPairs;
    public GameObject InputButtonRoot;
    public List<ButtonView> InputButtons;
    public OptionPopup OptionPopup;

    /// <summary>
    /// One name per added line, in the order the lines were added; ordinary rows look it up by
    /// BaseOptions.CurrentIndex, and input pages add one name per input line.
    /// </summary>
    protected List<string> optionNames = new List<string>();
    /// <summary>
    /// Filled only by AddOption, where true marks a row changed with Left and Right. Input lines
    /// add nothing, so on the input page this list is empty and the Count checks in Update and
    /// OnOptionsHovered skip the value branch.
    /// </summary>
    protected List<bool> isValue = new List<bool>();

    /// <summary>
    /// axisRanges and inputs hold one entry per input line, in AddInputLine order.
    /// </summary>
    protected List<AxisRange> axisRanges = new List<AxisRange>();
    protected List<EInputType> inputs = new List<EInputType>();
    /// <summary>
    /// Two entries per input line, one per key slot, holding the Rewired element map id or -1 for
    /// an empty slot; the slots of input line k sit at 2k and 2k+1.
    /// </summary>
    protected List<int> mapIDs = new List<int>();
    /// <summary>
    /// Filled in the same order as the resolution popup's options, so the chosen popup index maps
    /// straight back to a Resolution.
    /// </summary>
    protected List<Resolution> availableResolutions = new List<Resolution>();
    /// <summary>
    /// Set by Open; decides whether Close hands control back to the in-game menu or to MainMenu,
    /// and whether a language change also relocalizes the main menu.
    /// </summary>
    protected bool ingameMenu;
    protected enum ECategory {
        Gameplay,
        Input,
        Audio,
        Video
    }
    protected Controller KeyboardController {
        get {
            return ReInput.players.GetPlayer(0).controllers.GetController(ControllerType.Keyboard, 0);
        }
    }
    /// <summary>
    /// Keyboard map of the first player in the Default category and layout; every read, add and
    /// delete of key bindings here goes through it.
    /// </summary>
    protected ControllerMap ControllerMap {
        get {
            return ReInput.players.GetPlayer(0).controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
        }
    }
    protected InputMapper inputMapper {
        get {
            return InputMapper.Default;
        }
    }

    void Awake() {
        CategoryMenu.OnItemHovered = new MenuList.ItemHoveredFunction(OnCategoryHovered);
        CategoryMenu.OnItemSelected = new MenuList.ItemSelectedFunction(OnCategorySelected);
        CategoryMenu.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(OnCategoryCancelled);
        CategoryMenu.OnReachedBounds = new MenuList.OnReachedBoundsFunction(OnCategoryReachedBounds);

        BaseOptions.OnItemHovered = new MenuList.ItemHoveredFunction(OnOptionsHovered);
        BaseOptions.OnItemSelected = new MenuList.ItemSelectedFunction(OnOptionsSelected);
        BaseOptions.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(OnOptionsCancelled);
        BaseOptions.OnReachedBounds = new MenuList.OnReachedBoundsFunction(OnOptionsReachedBounds);

        FooterMenu.OnItemSelected = new MenuList.ItemSelectedFunction(OnFooterSelected);
        FooterMenu.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(OnFooterCancelled);
        FooterMenu.OnReachedBounds = new MenuList.OnReachedBoundsFunction(OnFooterReachedBounds);


        // Capture settings: wait 5 seconds for a key, build no modifier combinations, let a
        // modifier key be bound on its own, and ignore mouse movement. The conflict default is
        // Add, but OnConflictFound answers each conflict itself.
        inputMapper.options.timeout = 5.0f;
        inputMapper.options.allowKeyboardKeysWithModifiers = false;
        inputMapper.options.allowKeyboardModifierKeyAsPrimary = true;
        inputMapper.options.defaultActionWhenConflictFound = InputMapper.ConflictResponse.Add;
        inputMapper.options.ignoreMouseXAxis = true;
        inputMapper.options.ignoreMouseYAxis = true;

        inputMapper.InputMappedEvent += new System.Action<InputMapper.InputMappedEventData>(OnInputMapped);
        inputMapper.StoppedEvent += new System.Action<InputMapper.StoppedEventData>(OnInputStopped);
        inputMapper.ConflictFoundEvent += new System.Action<InputMapper.ConflictFoundEventData>(OnConflictFound);
        OptionPopup.gameObject.SetActive(true);
    }

    void Start() {
        // Hides the menu until Open; the category and footer items are added only here, once.
        gameObject.SetActive(false);
        CategoryMenu.AddMenuItem(GameplayCategory, -1);
        CategoryMenu.AddMenuItem(InputCategory, -1);
        CategoryMenu.AddMenuItem(AudioCategory, -1);
        CategoryMenu.AddMenuItem(VideoCategory, -1);
        FooterMenu.AddMenuItem(BackButton, -1);
        FooterMenu.AddMenuItem(UndoButton, -1);
        FooterMenu.AddMenuItem(DefaultsButton, -1);
    }

    /// <summary>
    /// Starts at the category bar on its first category. MainMenu must already be set when
    /// ingameMenu is false, since Close and language changes use it.
    /// </summary>
    public void Open(bool ingameMenu) {
        this.ingameMenu = ingameMenu;
        OpeningAnim.Open(true);
        CategoryMenu.Open(true, 0);
        UIController.Instance.ShadeLayer.Show(gameObject);
        ValueSlider.gameObject.SetActive(false);
        InputPopup.SetActive(false);
    }

    protected void ShowGameplayOptions() {
        ClearOptions();
        AddOption("Language", Utils.LOCA("Language"), Utils.LocalizeString(OptionsManager.Instance.GetLanguage().ToString()), false);
        // Combat Speed is a value row, shown as the multiplier prefixed with x.
        AddOption("Combat Speed", Utils.LOCA("Combat Speed"), "x " + OptionsManager.Instance.GetCombatSpeedMultiplicator(), true);

        
        Captions.UpdateItemPositions(false);
        BaseOptions.UpdateItemPositions(false);
    }

    protected void ShowInputOptions() {
        ClearOptions();

        AddInputLine("Confirm", Utils.LOCA("Confirm"), EInputType.Confirm, 0, AxisRange.Full);
        AddInputLine("Cancel", Utils.LOCA("Cancel"), EInputType.Cancel, 1, AxisRange.Full);
        AddInputLine("Jump", Utils.LOCA("Jump"), EInputType.Jump, 0, AxisRange.Full);
        AddInputLine("Menu", Utils.LOCA("Menu"), EInputType.Menu, 1, AxisRange.Full);
        AddInputLine("Up", Utils.LOCA("Up"), EInputType.Up, 0, AxisRange.Positive);
        AddInputLine("Down", Utils.LOCA("Down"), EInputType.Down, 1, AxisRange.Negative);
        AddInputLine("Left", Utils.LOCA("Left"), EInputType.Left, 0, AxisRange.Negative);
        AddInputLine("Right", Utils.LOCA("Right"), EInputType.Right, 1, AxisRange.Positive);
        AddInputLine("Left Monster", Utils.LOCA("Left Monster"), EInputType.LeftMonster, 0, AxisRange.Full);
        AddInputLine("Right Monster", Utils.LOCA("Right Monster"), EInputType.RightMonster, 1, AxisRange.Full);
        AddInputLine("Interact", Utils.LOCA("Interact"), EInputType.Interact, 0, AxisRange.Full);
        AddInputLine("Buff Info", Utils.LOCA("Buff Info"), EInputType.BuffInfo, 1, AxisRange.Full);
        AddInputLine("Map", Utils.LOCA("Map"), EInputType.Map, 0, AxisRange.Full);

        Captions.UpdateItemPositions(false);
        BaseOptions.UpdateItemPositions(false);
        // i picks the column and j its two key lists: lists 0 and 1 move 42 units left, lists 2
        // and 3 move 42 units right.
        for (int i = 0; i < 2; ++i) {
            for (int j = 0; j < 2; ++j) { // shift the key columns outwards so we can fit everything in
                foreach (MenuListItem item in BaseOptions.Lists[2 * i + j]) {
                    Vector3 itemPos = item.transform.localPosition;
                    itemPos.x += 42 * (i == 0 ? -1 : 1);
                    item.transform.localPosition = itemPos;
                }
            }
        }
    }

    protected void ShowAudioOptions() {
        ClearOptions();
        // Volumes are stored as fractions and shown as percent, so 0.5 displays as 50%.
        AddOption("Music Volume", Utils.LOCA("Music Volume"), OptionsManager.Instance.OptionsData.VolumeBGM * 100.0f + "%", true);
        AddOption("SFX Volume", Utils.LOCA("SFX Volume"), OptionsManager.Instance.OptionsData.VolumeSFX * 100.0f + "%", true);
        Captions.UpdateItemPositions(false);
        BaseOptions.UpdateItemPositions(false);
    }

    protected void ShowVideoOptions() {
        ClearOptions();
        // Shows the current window size, not a stored setting.
        AddOption("Resolution", Utils.LOCA("Resolution"), Screen.width + " x " + Screen.height, false);
        AddOption("Screen Mode", Utils.LOCA("Screen Mode"), GetScreenModeString(OptionsManager.Instance.GetCurrentScreenMode()), false);
        Captions.UpdateItemPositions(false);
        BaseOptions.UpdateItemPositions(false);
    }

    private void Close() {
        // check if we miss any input mapping, prohibit closing if so
        for (int i = 0; i < Enum.GetValues(typeof(EInputType)).Length; i++) {
            // Each index is cast back to EInputType, so the enum values are taken to run from 0
            // upward. Inputs with an empty action name are not checked. The first action with no
            // binding stops the loop, locks whichever of the category or footer list is active
            // until ConfirmInputIssue, and leaves without saving.
            if (InputController.GetActionMapping((EInputType)i) != string.Empty && ControllerMap.GetFirstElementMapWithAction(InputController.GetActionMapping((EInputType)i)) == null) {
                PopupController.Instance.ShowMessage(Utils.LOCA("Input Issue"), Utils.LOCA("No key assigned to one of the input types."), ConfirmInputIssue);
                if (CategoryMenu.IsSelecting) CategoryMenu.SetLocked(true);
                else if (FooterMenu.IsSelecting) FooterMenu.SetLocked(true);
                return;
            }
        }

        if (ingameMenu) {
            UIController.Instance.IngameMenu.BaseMenu.MenuList.SetLocked(false);
        }
        else {
            MainMenu.ReturnFromSubMenu();
        }

        BaseOptions.SetSelecting(false, 0);
        CategoryMenu.SetSelecting(false, 0);
        FooterMenu.SetSelecting(false);
        OpeningAnim.Close(false);
        UIController.Instance.ShadeLayer.Hide(gameObject);
        MainMenu = null;
        // Settings are applied before they are saved; the footer's Undo calls LoadOptions, the
        // counterpart of this save.
        OptionsManager.Instance.InitSettings();
        SaveGameManager.Instance.SaveOptions();
    }

    /// <summary>
    /// Callback of the input-issue popups: unlocks the first list found selecting, checked in the
    /// order category, footer, options.
    /// </summary>
    void ConfirmInputIssue() {
        if (CategoryMenu.IsSelecting) CategoryMenu.SetLocked(false);
        else if (FooterMenu.IsSelecting) FooterMenu.SetLocked(false);
        else if (BaseOptions.IsSelecting) BaseOptions.SetLocked(false);
    }

    /// <summary>
    /// Reads the first item of the focused category list; anything that is not the input, audio or
    /// video item counts as Gameplay.
    /// </summary>
    private ECategory GetCurrentCategory() {
        MenuListItem currItem = CategoryMenu.Lists[CategoryMenu.CurrentListIndex][0];
        if (currItem == InputCategory) return ECategory.Input;
        else if (currItem == AudioCategory) return ECategory.Audio;
        else if (currItem == VideoCategory) return ECategory.Video;
        return ECategory.Gameplay;
    }

    /// <summary>
    /// True for inputs that may be left with no key; the seven inputs listed must keep at least
    /// one.
    /// </summary>
    private bool CanLastInputBeUnasssigned(int index) {
        // mandatory keys that cannot be nulled
        EInputType input = inputs[index];
        return input != EInputType.Confirm && input != EInputType.Cancel
            && input != EInputType.Interact && input != EInputType.Jump
            && input != EInputType.Right && input != EInputType.Up && input != EInputType.Down;
    }

    /// <summary>
    /// Counts the keyboard bindings of the line's action that ShowInField accepts for the line's
    /// axis range. It returns true for zero or one, so a line with no binding also counts as last.
    /// </summary>
    private bool IsLastAssignedInput(int index) {
        // check how many input entries we've got assigned for this kind of input
        EInputType input = inputs[index];
        AxisRange axisRange = axisRanges[index];

        int count = 0;
        foreach (ActionElementMap map in ControllerMap.ElementMapsWithAction(InputController.GetActionMapping(input))) {
            if (!map.ShowInField(axisRange)) continue;
            count++;
        }
        return count <= 1;
    }

    void Update() {
        if (BaseOptions.InputEnabled) {
            // Value rows: Left or Right steps the value, repeating while held through
            // GetKeyDownContinuous.
            if (BaseOptions.IsSelecting && isValue.Count > 0 && isValue[GetCurrentOptionIndex()]) {
                if (InputController.Instance.GetKeyDownContinuous(EInputType.Left)) {
                    ChangeCurrentValue(-1);
                }
                else if (InputController.Instance.GetKeyDownContinuous(EInputType.Right)) {
                    ChangeCurrentValue(1);
                }
            }
            else if (GetCurrentCategory() == ECategory.Input && InputController.Instance.GetKeyDown(EInputType.Interact)) {
                // delete the current input
                int index = BaseOptions.CurrentIndex * 4 + BaseOptions.CurrentListIndex;
                // Slot index into mapIDs, with four lists per row: row 1, list 3 gives 1*4+3 = 7,
                // and 7/2 = 3 is the fourth input line (Menu), second slot.
                int inputIndex = index / 2;

                // Empty slots (-1) do nothing. A filled slot is deleted when the input is optional
                // or still has another binding. Otherwise a popup names the input, and the options
                // list stays locked until ConfirmInputIssue.
                if (mapIDs[index] >= 0) {
                    if (CanLastInputBeUnasssigned(inputIndex) || !IsLastAssignedInput(inputIndex)) {
                        ControllerMap.DeleteElementMap(mapIDs[index]);
                        RefreshPage();
                    }
                    else {
                        PopupController.Instance.ShowMessage(Utils.LOCA("Input Issue"), string.Format(Utils.LOCA("Cannot unassign last input entry for {0}"), optionNames[inputIndex]), ConfirmInputIssue);
                        BaseOptions.SetLocked(true);
                    }
                }
            }
        }
    }

    private string GetResolutionString(Resolution resolution) {
        return resolution.width + " x " + resolution.height;
    }

    /// <summary>
    /// Returns an empty string for any mode not listed.
    /// </summary>
    private string GetScreenModeString(EScreenMode mode) {
        switch (mode) {
        case EScreenMode.Windowed:
            return Utils.LOCA("Windowed");
        case EScreenMode.FullScreen:
            return Utils.LOCA("Full Screen");
        case EScreenMode.FullBorderless:
            return Utils.LOCA("Borderless");
        }
        return string.Empty;
    }

    /// <summary>
    /// Resets the rows and every parallel list together; each Show method starts here so the list
    /// indices stay in line with the rows.
    /// </summary>
    protected void ClearOptions() {
        BaseOptions.Clear();
        Captions.Clear();
        optionNames.Clear();
        isValue.Clear();
        axisRanges.Clear();
        inputs.Clear();
        mapIDs.Clear();
    }

    /// <summary>
    /// Adds the caption and the value row at the same index, with the row explicitly enabled.
    /// </summary>
    protected void AddOption(string optionName, string caption, string display, bool isValue) {
        optionNames.Add(optionName);
        Captions.AddTextItem(caption);
        MenuListItem item = BaseOptions.AddTextItem(display);

        item.SetDisabled(false);
        this.isValue.Add(isValue);
     }

    /// <summary>
    /// Adds one caption and exactly two key slots for an input, and records its input, range and
    /// map ids for later lookup by slot index.
    /// </summary>
    protected void AddInputLine(string optionName, string caption, EInputType input, int column, AxisRange axisRange) {
        optionNames.Add(optionName);
        Captions.AddTextItem(caption, column);
        inputs.Add(input);

        int count = 0;
        foreach (ActionElementMap map in ControllerMap.ElementMapsWithAction(InputController.GetActionMapping(input))) {
            if (!map.ShowInField(axisRange)) continue;
            // Stops after two shown bindings; any further ones are neither displayed nor reachable
            // from this menu.
            if (count > 1) break;

            string name = map.elementIdentifierName;
            // A name over 12 characters becomes its first 11 plus a period, 12 in total.
            if (name.Length > 12) name = name.Substring(0, 11) + "."; // cut off proportional fonts too long names to not overlap the middle line
            mapIDs.Add(map.id);
            MenuListItem item = BaseOptions.AddTextItem(name, column * 2 + count);
            count++;
        }
        // Pads to exactly two slots with "-" and id -1; the slot arithmetic in Update and
        // OnOptionsSelected depends on two entries per line.
        for (int i = count; i < 2; ++i) {
            mapIDs.Add(-1);
            BaseOptions.AddTextItem("-", column * 2 + i);
        } 

        axisRanges.Add(axisRange);
    }

    /// <summary>
    /// Rebuilds the rows for the hovered category and shows the input button hints only on the
    /// input page; RefreshPage also calls this to redraw the current page.
    /// </summary>
    protected void OnCategoryHovered(MenuListItem menuItem) {
        if(menuItem == GameplayCategory ) {
            ShowGameplayOptions();
        }
        else if(menuItem == InputCategory ) {
            ShowInputOptions();
        }
        else if(menuItem == AudioCategory ) {
            ShowAudioOptions();
        }
        else if(menuItem == VideoCategory ) {
            ShowVideoOptions();
        }
        InputButtonRoot.SetActive(GetCurrentCategory() == ECategory.Input);
    }

    /// <summary>
    /// Moves focus from the categories to the first row of the first options list.
    /// </summary>
    protected void OnCategorySelected(MenuListItem menuItem) {
        CategoryMenu.Close(true);
        BaseOptions.SetSelecting(true, 0);
        BaseOptions.SelectList(0, false);
    }

    protected void OnCategoryCancelled() {
        Close();
    }

    /// <summary>
    /// The three lists form a ring. Moving up (-1) from the categories enters the options, up from
    /// the options enters the footer, and up from the footer returns to the categories. Moving down
    /// runs the other way and enters the options at the last row of list 0.
    /// </summary>
    protected void OnCategoryReachedBounds(int direction) {
        CategoryMenu.Close(true);
        if(direction == -1) {
            BaseOptions.SetSelecting(true, 0);
            BaseOptions.SelectList(0, false);
        }
        else {
            FooterMenu.Open(true, 0);
        }
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1.0f, 1.0f);
    }

    protected void OnOptionsHovered (MenuListItem menuItem) {
        // Places the slider over the hovered row only for value rows; on the input page isValue is
        // empty, so the slider stays hidden.
        if(isValue.Count > 0 && isValue[GetCurrentOptionIndex()]) {
            ValueSlider.gameObject.SetActive(true);
            ValueSlider.transform.localPosition = menuItem.transform.localPosition;
        }
        else {
            ValueSlider.gameObject.SetActive(false);
        }
    }

    protected void OnOptionsSelected(MenuListItem menuItem) {
        string optionName = optionNames[GetCurrentOptionIndex()];
        if (GetCurrentCategory() == ECategory.Input) {
            int index = BaseOptions.CurrentIndex * 4 + BaseOptions.CurrentListIndex;
            // A filled slot is passed as the map to replace, so the new key takes its place; an
            // empty slot leaves it null and the capture adds a binding.
            ActionElementMap elementMap = mapIDs[index] >= 0 ? ControllerMap.GetElementMap(mapIDs[index]) : null;

            inputMapper.Start(new InputMapper.Context {
                actionName = InputController.GetActionMapping(inputs[index/2]),
                controllerMap = ControllerMap,
                actionRange = axisRanges[index/2],
                actionElementMapToReplace = elementMap
            });

            // The options list stays locked until OnInputMapped or OnInputStopped schedules
            // EndInput.
            InputPopup.SetActive(true);
            UIController.Instance.ShadeLayer.Show(InputPopup);
            BaseOptions.SetLocked(true);
        }
        else if (optionName == "Combat Speed") {
            // Confirming Combat Speed steps it up by one, the same as pressing Right.
            OptionsManager.Instance.ChangeCombatSpeed(1);
        }
        else if (optionName == "Language") {
            List<string> options = new List<string>();

            int i = 0;
            // Lists each language value except the last one in the enum; i ends as the current
            // language's position, which equals its enum value.
            for (int lang = 0; lang < Enum.GetValues(typeof(ELanguage)).Length - 1; ++lang) {
                options.Add(Utils.LocalizeString(((ELanguage)lang).ToString()));
                if (lang == (int)OptionsManager.Instance.GetLanguage()) i = lang;
            }

            OpenOptionPopup(options, Utils.LOCA("Language"), i);
        }
        else if (optionName == "Screen Mode") {
            List<string> options = new List<string>();

            int currentOption = 0;
            // Options follow the enum order, so the chosen popup index casts straight back to
            // EScreenMode in OnOptionPopupSelected.
            for (int i = 0; i < Enum.GetValues(typeof(EScreenMode)).Length; i++) {
                options.Add(GetScreenModeString((EScreenMode)i));
                if(i == (int)OptionsManager.Instance.GetCurrentScreenMode()) {
                    currentOption = i;
                }
            }
            OpenOptionPopup(options, Utils.LOCA("Screen Mode"), currentOption);
        }
        else if (optionName == "Resolution") {
            List<string> options = new List<string>();
            availableResolutions.Clear();
            int currentOption = 0;
            // Screen.resolutions can repeat a size, for example at different refresh rates. found
            // is set only for a size of at least 480 x 270 already in the list, so such repeats
            // appear once. currentOption becomes the list position of the size matching the
            // current screen.
            foreach (Resolution res in Screen.resolutions) {

                bool found = false;
                foreach(Resolution availableRes in availableResolutions) {
                    if(res.width >= 480 && res.height >= 270 && res.width == availableRes.width && res.height == availableRes.height) {
                        found = true;
                        break;
                    }
                }
                if(!found) {
                    if(res.width == Screen.width && res.height == Screen.height) {
                        currentOption = options.Count;
                    }
                    options.Add(GetResolutionString(res));
                    availableResolutions.Add(res);
                }
            }
            OpenOptionPopup(options, Utils.LOCA("Resolution"), currentOption);
        }
        // Runs after every branch, whether a popup opened or a value changed.
        RefreshPage();
    }

    /// <summary>
    /// Locks the options list while the popup is open; FInishOptionPopup unlocks it.
    /// </summary>
    void OpenOptionPopup(List<string> options, string caption, int startIndex) {
        BaseOptions.SetLocked(true);
        OptionPopup.Open(options, caption, startIndex);
    }

    /// <summary>
    /// Receives the chosen popup index; a negative index applies nothing but still schedules the
    /// unlock.
    /// </summary>
    public void OnOptionPopupSelected(int index) {
        if (index >= 0) {
            string optionName = optionNames[GetCurrentOptionIndex()];

            if (optionName == "Screen Mode") {
                OptionsManager.Instance.SetScreenMode((EScreenMode)index);
            }
            else if (optionName == "Resolution") {
                // The index follows the list built in OnOptionsSelected, which is cleared once
                // used.
                OptionsManager.Instance.SetResolution(availableResolutions[index]);
                availableResolutions.Clear();
            }
            else if (optionName == "Language" && OptionsManager.Instance.GetLanguage() != (ELanguage)index) {
                OptionsManager.Instance.SetLanguage((ELanguage)index);
                Localizer[] locas = UIController.Instance.GetComponentsInChildren<Localizer>(true);
                foreach (Localizer loca in locas) loca.Localize();
                if(!ingameMenu) {
                    Localizer[] loca1 = MainMenu.GetComponentsInChildren<Localizer>(true);
                    foreach (Localizer loc in loca1) loc.Localize();
                    Localizer[] loca2 = MainMenu.SaveGameMenu.GetComponentsInChildren<Localizer>(true);
                    foreach (Localizer loc in loca2) loc.Localize();
                }
            }
        }
        // Unlocking and redrawing wait 0.05 seconds, for a choice and a cancel alike.
        Timer.StartTimer(gameObject, 0.05f, FInishOptionPopup);
    }

    void FInishOptionPopup() {
        BaseOptions.SetLocked(false);
        RefreshPage();
    }

    /// <summary>
    /// direction is -1 or +1. Volume moves 0.01 per step, so 0.50 becomes 0.51 and shows as 51%. No
    /// bound is applied here.
    /// </summary>
    void ChangeCurrentValue(int direction) {
        string optionName = optionNames[GetCurrentOptionIndex()];
        if (optionName == "Combat Speed") {
            OptionsManager.Instance.ChangeCombatSpeed(direction);
        }
        else if (optionName == "Music Volume") {
            OptionsManager.Instance.SetVolumeBGM(OptionsManager.Instance.OptionsData.VolumeBGM + 0.01f * direction);
        }
        else if (optionName == "SFX Volume") {
            OptionsManager.Instance.SetVolumeSFX(OptionsManager.Instance.OptionsData.VolumeSFX + 0.01f * direction);
        }

        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1.0f, 1.0f);
        RefreshPage();
    }

    /// <summary>
    /// Row index within the current list; ordinary rows use it as the option index.
    /// </summary>
    protected int GetCurrentOptionIndex() {
        return BaseOptions.CurrentIndex;
    }

    /// <summary>
    /// Returns focus to the category bar at the current category and hides the slider.
    /// </summary>
    protected void OnOptionsCancelled () {
        BaseOptions.Close(true);
        CategoryMenu.SetSelecting(true, 0);
        CategoryMenu.SelectList(CategoryMenu.CurrentListIndex, false, -1);
        ValueSlider.gameObject.SetActive(false);
    }

    protected void OnOptionsReachedBounds (int direction) {
        BaseOptions.Close(true);
        ValueSlider.gameObject.SetActive(false);
        if(direction == -1) { // we're going up
            FooterMenu.Open(true, 0);
        }
        else {
            CategoryMenu.SetSelecting(true, 0);
            CategoryMenu.SelectList(CategoryMenu.CurrentListIndex, false, -1);
        }
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1.0f, 1.0f);
    }

    /// <summary>
    /// Undo reloads the saved options. Defaults resets the options, applies them and reloads the
    /// keyboard default maps. Both then redraw the page.
    /// </summary>
    protected void OnFooterSelected(MenuListItem menuItem) {
        if(menuItem == BackButton) {
            Close();
        }
        else if(menuItem == UndoButton) {
            SaveGameManager.Instance.LoadOptions();
            RefreshPage();
        }
        else if(menuItem == DefaultsButton) {
            OptionsManager.Instance.InitDefaults();
            OptionsManager.Instance.InitSettings();
            ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
            RefreshPage();
        }
    }

    protected void OnFooterCancelled() {
        Close();
    }

    protected void OnFooterReachedBounds(int direction) {
        FooterMenu.Close(true);
        if(direction == -1) {
            CategoryMenu.SetSelecting(true, 0);
            CategoryMenu.SelectList(CategoryMenu.CurrentListIndex, false, -1);
        }
        else {
            BaseOptions.SetSelecting(true, 0);
            BaseOptions.SelectList(0, false, BaseOptions.GetItemCountInList(0)-1);
        }
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate, 1.0f, 1.0f);
    }

    /// <summary>
    /// Redraws by re-running the hover handler for the current category, then updates the key shown
    /// on every input button.
    /// </summary>
    protected void RefreshPage() {
        OnCategoryHovered(CategoryMenu.Lists[CategoryMenu.CurrentListIndex][0]);
        foreach (ButtonView btn in InputButtons) btn.UpdateKey();
    }

    /// <summary>
    /// The mapped and stopped events do the same: close the key popup, redraw, and unlock after
    /// 0.05 seconds through EndInput.
    /// </summary>
    protected void OnInputMapped(InputMapper.InputMappedEventData data) {
        InputPopup.SetActive(false);
        UIController.Instance.ShadeLayer.Hide(InputPopup);
        RefreshPage();
        Timer.StartTimer(gameObject, 0.05f, EndInput);
    }

    protected void OnInputStopped(InputMapper.StoppedEventData data) {
        InputPopup.SetActive(false);
        UIController.Instance.ShadeLayer.Hide(InputPopup);
        RefreshPage();
        Timer.StartTimer(gameObject, 0.05f, EndInput);
    }

    /// <summary>
    /// Keeps the list locked while another popup, such as a conflict message, is open;
    /// ConfirmInputIssue unlocks it later.
    /// </summary>
    void EndInput() {
        if(!PopupController.Instance.IsOpen) {
            BaseOptions.SetLocked(false);
        }
    }

    /// <summary>
    /// Conflicts are checked in order and the first decisive one answers. A conflict with an
    /// AssignableInputPair partner answers Add, so both bindings stay. A conflict that would remove
    /// the last binding of a mandatory input shows a popup and answers Cancel. If none decides,
    /// Replace is answered.
    /// </summary>
    protected void OnConflictFound(InputMapper.ConflictFoundEventData data) {
        ElementAssignmentInfo currentInputInfo = data.assignment;

        // first check if this conflict is overridable
        foreach (ElementAssignmentConflictInfo other in data.conflicts) {
            foreach (AssignableInputPair pair in AssignableInputPairs) {
                if ((other.action.name == InputController.GetActionMapping(pair.Input1) && currentInputInfo.action.name == InputController.GetActionMapping(pair.Input2))
                 || (currentInputInfo.action.name == InputController.GetActionMapping(pair.Input1) && other.action.name == InputController.GetActionMapping(pair.Input2))) {
                    data.responseCallback(InputMapper.ConflictResponse.Add);
                    return;
                }
            }
            // Finds the input owning the conflicting binding: the first whose action name matches
            // and whose axis range the binding shows in. Confirm is kept if none matches.
            EInputType conflictType = EInputType.Confirm;
            for (int i = 0; i < Enum.GetValues(typeof(EInputType)).Length; i++) {
                if (other.action.name == InputController.GetActionMapping((EInputType)i) && other.elementMap.ShowInField(axisRanges[inputs.IndexOf((EInputType)i)])) {
                    conflictType = (EInputType)i;
                    break;
                }
            }

            if (IsLastAssignedInput(inputs.IndexOf(conflictType)) && !CanLastInputBeUnasssigned(inputs.IndexOf(conflictType))) {
                PopupController.Instance.ShowMessage(Utils.LOCA("Input Issue"), string.Format(Utils.LOCA("Cannot unassign last input entry for {0}"), optionNames[inputs.IndexOf(conflictType)]), ConfirmInputIssue);
                data.responseCallback(InputMapper.ConflictResponse.Cancel);
                return;
            }
        }
        data.responseCallback(InputMapper.ConflictResponse.Replace);
    }
}
