/*
 * Runs the shift-stone dialog from preview to the final message. Open fills a light and a dark
 * preview, plus a normal one for a shift stone, by briefly setting the monster's Shift and
 * recalculating base stats before each SetMonster. Picking an entry asks for confirmation through
 * PopupController, and ConfirmShift then starts three timers on this gameObject: the element
 * effect at 1.5 s, the real shift at 3.75 s and the completion message at 6.5 s. Start registers
 * the MenuList callbacks and hides the menu, so Open is meant to follow Start. Cancelling at the
 * list calls CancelUseConsumable on the monster selector, while finishing calls
 * ConfirmUseConsumable.
 */
using UnityEngine;


public class MonsterShiftMenu : MonoBehaviour
{
    // sub views
    public MonsterShiftView NormalView;
    public MonsterShiftView LightView;
    public MonsterShiftView DarkView;

    public MenuList MenuList;

    // tooltip 
    public SkillTooltip Tooltip;

    // arrow
    public tk2dSprite DarkArrow;
    public tk2dSprite LightArrow;

    // caption
    public tk2dTextMesh Caption;

    // light dark caption
    public tk2dTextMesh DarkCaption;
    public tk2dTextMesh LightCaption;

    // switch
    public tk2dSprite SwitchArrow;
    public Vector3 ShiftTransformOffset;
    public Vector3 DarkSwitchTransformOffset;
    public Vector3 LightSwitchTransformOffset;
    public GameObject LightShiftAnim;
    public GameObject DarkShiftAnim;
    public Vector3 SwitchViewOffsets;


    /// <summary>
    /// Set by Open and read by every later callback; Open temporarily changes this same instance's
    /// Shift while building the previews.
    /// </summary>
    protected Monster monster;
    /// <summary>
    /// Chooses between the shift-stone path (normal view plus both shifts, Shift restored to
    /// Normal) and the switch-stone path (swap between Light and Dark). Open, selection, hover,
    /// ConfirmShift and ChangeShift all branch on it.
    /// </summary>
    protected ShiftStone.EStoneType stoneType;
    /// <summary>
    /// The sprite that ConfirmShift tweens. StartAnimElement reads its world position when the 1.5
    /// s timer fires, so it must be assigned before that timer starts.
    /// </summary>
    protected tk2dSprite animSprite;

    /// <summary>
    /// Captured in Awake so a shift-stone Open can put the previews back after a switch-stone Open
    /// moved them by SwitchViewOffsets.
    /// </summary>
    protected Vector3 LightViewOriginPos;
    protected Vector3 DarkViewOriginPos;

    /// <summary>
    /// Target shift, set in ConfirmShift from the current selection and read by StartAnimElement,
    /// ChangeShift and FinishShiftAnimation.
    /// </summary>
    protected EShift shiftType;
    void Awake()
    {
        LightViewOriginPos = LightView.transform.localPosition;
        DarkViewOriginPos = DarkView.transform.localPosition;
    }

    void Start()
    {
        // Only the light and dark entries go into the list, so NormalView is display-only and
        // never selectable.
        MenuList.AddMenuItem(LightView.MenuItem);
        MenuList.AddMenuItem(DarkView.MenuItem);

        MenuList.OnItemSelected = OnMenuItemSelected;
        MenuList.OnItemHovered = OnMenuItemHovered;
        MenuList.OnSelectionCancelled = OnSelectionCancelled;

        MenuList.SelectionView.UseRecursiveColorTween = false;
        MenuList.SelectionView.GlowingColor = new Color(0.6f, 0.6f, 0.6f);

        gameObject.SetActive(false);
    }

    public void Open(Monster monster, ShiftStone shiftStone)
    {
        this.monster = monster;
        stoneType = shiftStone.StoneType;
        // Shift stone: the normal view is shown alongside both possible shifts, and both direction
        // arrows start visible.
        if (shiftStone.StoneType == ShiftStone.EStoneType.ShiftStone)
        {
            Caption.text = Utils.LOCA("Select Shift", ELoca.UI);

            //  arrow
            SwitchArrow.gameObject.SetActive(false);
            DarkArrow.gameObject.SetActive(true);
            LightArrow.gameObject.SetActive(true);

            NormalView.gameObject.SetActive(true);
            NormalView.SetVisible(true, true);
            DarkView.SetVisible(true, true);
            LightView.SetVisible(true, true);
            LightView.transform.localPosition = LightViewOriginPos;
            DarkView.transform.localPosition = DarkViewOriginPos;

            NormalView.SetMonster(monster);
            // Each preview reads from the same monster, so Shift is set and base stats are
            // recalculated before that preview's SetMonster. The last pair restores Normal. Moving
            // a SetMonster before its CalculateBaseStats would show the previous shift's stats.
            monster.Shift = EShift.Light;
            monster.CalculateBaseStats();
            LightView.MonsterVisuals.ShiftOverride = EShift.Light;
            LightView.SetMonster(monster);
            monster.Shift = EShift.Dark;
            monster.CalculateBaseStats();
            DarkView.MonsterVisuals.ShiftOverride = EShift.Dark;
            DarkView.SetMonster(monster);
            monster.Shift = EShift.Normal;
            monster.CalculateBaseStats();

            MenuList.Open();
        }
        else
        {
            // Switch stone: the normal view is hidden, and the two previews are moved by
            // SwitchViewOffsets to fill the space.
            Caption.text = Utils.LOCA("Switch Shift?", ELoca.UI);

            // arrow
            SwitchArrow.gameObject.SetActive(true);
            DarkArrow.gameObject.SetActive(false);
            LightArrow.gameObject.SetActive(false);

            NormalView.gameObject.SetActive(false);
            DarkView.SetVisible(true, true);
            LightView.SetVisible(true, true);
            LightView.transform.localPosition = LightViewOriginPos + SwitchViewOffsets;
            DarkView.transform.localPosition = DarkViewOriginPos + SwitchViewOffsets;

            // The preview matching the current shift gets no override (None), and the other gets
            // its own shift. For example, a Light monster shows Light as it is and Dark
            // overridden.
            LightView.MonsterVisuals.ShiftOverride = monster.Shift == EShift.Light ? EShift.None : EShift.Light;
            DarkView.MonsterVisuals.ShiftOverride = monster.Shift == EShift.Dark ? EShift.None : EShift.Dark;

            // Mirrors SwitchArrow horizontally based on the current shift: x scale is 1 when Light
            // and -1 otherwise.
            SwitchArrow.transform.localScale = new Vector3(monster.Shift == EShift.Light ? 1 : -1, 1, 1);
            // Saved so the monster's real shift, not Normal, is restored after both previews are
            // built.
            EShift oldShift = monster.Shift;
            monster.Shift = EShift.Light;
            monster.CalculateBaseStats();
            LightView.SetMonster(monster);
            monster.Shift = EShift.Dark;
            monster.CalculateBaseStats();
            DarkView.SetMonster(monster);
            monster.Shift = oldShift;
            monster.CalculateBaseStats();

            MenuList.Open();
            // Preselects by current shift: 1 when the monster is Light, 0 otherwise.
            MenuList.SelectList(monster.Shift == EShift.Light ? 1 : 0);
        }
    }

    /// <summary>
    /// Hides the list and tooltip at once; the three MonsterVisuals are disabled 0.1 s later in
    /// CloseFinished, using a timer on this gameObject.
    /// </summary>
    void Close()
    {
        MenuList.Close(animate: true);
        Tooltip.Hide();
        Timer.StartTimer(gameObject, 0.1f, CloseFinished);
    }
    protected void CloseFinished()
    {
        NormalView.MonsterVisuals.Disable();
        DarkView.MonsterVisuals.Disable();
        LightView.MonsterVisuals.Disable();
    }

    void OnMenuItemSelected(MenuListItem menuItem)
    {
        if (stoneType == ShiftStone.EStoneType.SwitchStone) // switch only works if monster isn't already in the given shift
        {
            // Holds for a Light monster picking Light and for any non-Light monster picking Dark.
            // Such a pick closes the whole menu and cancels the consumable, rather than just
            // returning to the list.
            if ((monster.Shift == EShift.Light) == (menuItem == LightView.MenuItem))
            {
                OnSelectionCancelled();
                return; // user didn't make a choice
            }
            // Locks the list while the confirmation popup is up. CancelShift unlocks it again, and
            // ConfirmShift closes the list instead.
            MenuList.SetLocked(true);

            string confirmationMessage = (monster.Shift == EShift.Light) ? Utils.LOCA("Switch Shift to Dark?", ELoca.UI) : Utils.LOCA("Switch Shift to Light?", ELoca.UI);

            PopupController.Instance.ShowRequest(Utils.LOCA("Confirmation", ELoca.UI),
                confirmationMessage,
                ConfirmShift, CancelShift);
        }
        else
        {
            MenuList.SetLocked(true);

            string confirmationMessage = (menuItem == LightView.MenuItem) ? Utils.LOCA("Shift to Light?", ELoca.UI) : Utils.LOCA("Shift to Dark?", ELoca.UI);

            PopupController.Instance.ShowRequest(Utils.LOCA("Confirmation", ELoca.UI),
                confirmationMessage,
                ConfirmShift, CancelShift);
        }
    }
    void ConfirmShift()
    {
        // Reads the target from MenuList.CurrentSelected, so the list must still hold the chosen
        // entry when the popup confirms.
        shiftType = (MenuList.CurrentSelected == LightView.MenuItem) ? EShift.Light : EShift.Dark;
        // show animation
        MenuList.Close(animate: false);

        LightArrow.gameObject.SetActive(false);
        DarkArrow.gameObject.SetActive(false);

        if (stoneType == ShiftStone.EStoneType.ShiftStone) // fuse shift stone
        {
            // All three panels fade out. The light and dark monsters are stopped and fade too,
            // while includeMonster false ends the fade on the normal monster so it stays visible
            // for the animation.
            NormalView.SetVisible(false, false);
            LightView.SetVisible(false, true);
            DarkView.SetVisible(false, true);

            // runs into StartAnimElement & Changeshift afterwards
            animSprite = NormalView.MonsterSprite;
            PositionTween.StartTween(animSprite.gameObject, animSprite.transform.localPosition, animSprite.transform.localPosition + ShiftTransformOffset, 1.0f, PositionTween.Type.Decelerated, 0.5f);
            ColorTween.StartTween(animSprite.gameObject, GameDefines.Gray, GameDefines.White, 1.5f, ColorTween.Type.Linear, 2f);
            ColorTween.QueueTween(animSprite.gameObject, GameDefines.White, GameDefines.Gray, 1f, ColorTween.Type.Linear, 1f);

            // Timeline, in seconds after confirmation: 1.5 plays the element effect at animSprite,
            // 3.75 calls monster.SetShift, and 6.5 plays the SFX and shows the completion popup.
            Timer.StartTimer(gameObject, 1.5f, StartAnimElement);
            Timer.StartTimer(gameObject, 3.75f, ChangeShift);
            Timer.StartTimer(gameObject, 6.5f, FinishShiftAnimation);
        }
        else // switch shift stone
        {
            // Only the target shift's preview monster fades and stops. For example, choosing Light
            // fades the Light monster and keeps the Dark one, which is the sprite animated below.
            LightView.SetVisible(false, includeMonster: shiftType == EShift.Light);
            DarkView.SetVisible(false, includeMonster: shiftType == EShift.Dark);
            SwitchArrow.gameObject.SetActive(false);

            // runs into StartAnimElement & Changeshift afterwards
            animSprite = shiftType == EShift.Light ? DarkView.MonsterSprite : LightView.MonsterSprite;
            // Each direction has its own slide offset, so the animated sprite can move toward the
            // other preview's position.
            Vector3 offset = shiftType == EShift.Light ? LightSwitchTransformOffset : DarkSwitchTransformOffset;

            PositionTween.StartTween(animSprite.gameObject, animSprite.transform.localPosition, animSprite.transform.localPosition + offset, 1.0f, PositionTween.Type.Decelerated, 0.5f);
            ColorTween.StartTween(animSprite.gameObject, GameDefines.Gray, GameDefines.White, 1.5f, ColorTween.Type.Linear, 2f);
            ColorTween.QueueTween(animSprite.gameObject, GameDefines.White, GameDefines.Gray, 1f, ColorTween.Type.Linear, 1f);

            Timer.StartTimer(gameObject, 1.5f, StartAnimElement);
            Timer.StartTimer(gameObject, 3.75f, ChangeShift);
            Timer.StartTimer(gameObject, 6.5f, FinishShiftAnimation);
        }
    }
    void StartAnimElement()
    {
        // Picks the effect for the target shift and plays it at the animated sprite's world
        // position, not at a fixed point.
        GameObject animation = shiftType == EShift.Light ? LightShiftAnim : DarkShiftAnim;
        AnimElement.PlayAnimElement(animation, animSprite.transform.position);
    }

    void ChangeShift()
    {
        // The monster's real shift changes only here; its current stats are recalculated later, in
        // ConfirmFinishShifting.
        monster.SetShift(shiftType);

        if (stoneType == ShiftStone.EStoneType.SwitchStone)
        { // view shift animation
            if (shiftType == EShift.Light) // switch to lightshift, => show new dark view
            {
                // Reapplies the animated preview's own sprite id after the monster's shift has
                // changed. Choosing Light refreshes the Dark preview, which is the sprite that
                // moved.
                DarkView.MonsterSprite.SetSprite(DarkView.MonsterSprite.spriteId);
            }
            else
            {
                LightView.MonsterSprite.SetSprite(LightView.MonsterSprite.spriteId);
            }
        }
    }

    void FinishShiftAnimation()
    {
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm, 1, 1);
        // Both messages insert the monster's GetName, and dismissing either one runs
        // ConfirmFinishShifting.
        if (shiftType == EShift.Light)
        {
            PopupController.Instance.ShowMessage(Utils.LOCA("Shifting Complete", ELoca.UI), string.Format(Utils.LOCA("{0} has successfully light-shifted!", ELoca.UI), monster.GetName()), ConfirmFinishShifting);
        }
        else
        {
            PopupController.Instance.ShowMessage(Utils.LOCA("Shifting Complete", ELoca.UI), string.Format(Utils.LOCA("{0} has successfully dark-shifted!", ELoca.UI), monster.GetName()), ConfirmFinishShifting);
        }


    }

    void ConfirmFinishShifting()
    {
        // Closes first, then recalculates current stats with the new shift, then tells the monster
        // selector the consumable was used.
        Close();
        monster.CalculateCurrentStats();
        IngameMenuController.Instance.MonsterSelector.ConfirmUseConsumable(false);
    }

    void CancelShift()
    {
        // Only unlocks the list, so another entry can be chosen; stoneType and the previews stay
        // as Open set them.
        MenuList.SetLocked(false);
    }

    void OnMenuItemHovered(MenuListItem menuItem)
    {
        // A tooltip is shown only when the hovered shift has a skill; otherwise the previous
        // tooltip is left as it was.
        if (menuItem == LightView.MenuItem)
        {
            if (monster.SkillManager.LightSkill != null)
            {
                Tooltip.ShowTooltip(monster.SkillManager.LightSkill.GetComponent<BaseSkill>(), monster);
            }
        }
        else
        {
            if (monster.SkillManager.DarkSkill != null)
            {
                Tooltip.ShowTooltip(monster.SkillManager.DarkSkill.GetComponent<BaseSkill>(), monster);
            }
        }

        if (stoneType == ShiftStone.EStoneType.ShiftStone)
        {
            // arrows
            LightArrow.gameObject.SetActive(menuItem == LightView.MenuItem);
            DarkArrow.gameObject.SetActive(menuItem == DarkView.MenuItem);
        }
    }

    void OnSelectionCancelled()
    {
        // Also reached from a switch-stone pick of the monster's current shift.
        Close();
        IngameMenuController.Instance.MonsterSelector.CancelUseConsumable();
    }
}
