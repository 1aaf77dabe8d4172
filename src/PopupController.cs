/*
 * Drives a single modal popup that shows plain messages, yes/no requests, item rewards, or an
 * animated hatch or evolve sequence, and resizes its boxes to fit each mode. Every Show method
 * fills in the text, chooses which menu is visible, sets the layout through SetIsHatchOrEvolve,
 * stores the delegates to call later, and ends with Open, which shades the screen and starts a
 * cinematic. Input then arrives either through the MenuList callbacks wired in Start or, when no
 * menu is active, through Update polling the confirm and cancel keys. Close clears every stored
 * delegate, monster and item and ends the cinematic. Awake must record the original box sizes and
 * positions before any Show call, because each layout is computed from them.
 */
using UnityEngine;

public class PopupController : MonoBehaviour {
    /// <summary>
    /// Parameterless callback used for the confirm, decline and hatch-complete actions.
    /// </summary>
    public delegate void PopupDelegate();

    /// <summary>
    /// Opening lasts 0.2 seconds (set in Awake) before the state machine times out into Open;
    /// IsOpen treats both as open.
    /// </summary>
    public enum States {
        Closed,
        Opening,
        Open
    }

    public tk2dTextMesh Header;
    public tk2dTextMesh Description;
    public tk2dTextMesh ItemRarity;
    public tk2dSlicedSprite OuterBox;
    public tk2dSlicedSprite InnerBox;
    public tk2dTiledSprite HeaderBox;
    public ItemTooltip ItemTooltip;
    public MenuList MenuList;
    public MenuListItem ConfirmButton;
    public MenuListItem CancelButton;
    public tk2dSprite Egg;
    public tk2dSprite Monster;
    public tk2dSprite FromMonster;
    public tk2dSpriteAnimator MonsterAnimator;
    public tk2dSpriteAnimator FromMonsterAnimator;
    /// <summary>
    /// Inner box size used during a hatch or evolve request; the outer box grows by the same
    /// amount.
    /// </summary>
    public Vector2 HatchRequestBoxSize;
    /// <summary>
    /// Only the y value is read, in ShowRewards, where it is added to the item list height.
    /// </summary>
    public Vector2 MinBoxSize;
    public GameObject EggBreaksParticleEffect;
    public MenuList ItemMenuList;

    protected UIOpeningAnim openingAnim;
    /// <summary>
    /// During a hatch request this holds OnConfirmHatching or OnConfirmEvolving rather than the
    /// caller's callback; FinishHatching moves the caller's callback in.
    /// </summary>
    protected PopupController.PopupDelegate confirmDelegate;
    protected PopupController.PopupDelegate declineDelegate;
    /// <summary>
    /// These originals are captured once in Awake, and every layout is computed from them or
    /// restored to them.
    /// </summary>
    protected Vector2 originalInnerBoxSize;
    protected Vector2 originalOuterBoxSize;
    protected Vector3 originalHeaderPosition;
    protected Vector3 originalMenuRootPosition;
    protected Vector3 originalItemMenuPosition;
    protected bool isHatching;
    /// <summary>
    /// The caller's confirm callback for a hatch request. While it is non-null, pressing Confirm
    /// does not close the popup, so the animation can keep playing.
    /// </summary>
    protected PopupController.PopupDelegate completeHatchingDelegate;
    /// <summary>
    /// Drives the dot text in UpdateHatchingText; reset to 1 when a hatch or evolve starts.
    /// </summary>
    protected int hatchingDotsCount;
    protected Monster hatchMonster;
    protected Monster evolveFromMonster;
    /// <summary>
    /// Index of the next clone in StartClone; it sets that clone's starting scale and depth offset.
    /// </summary>
    protected int cloneCount;
    /// <summary>
    /// When true, Update ignores the raw confirm and cancel keys and input goes through a MenuList.
    /// It also sets the description's vertical position in SetIsHatchOrEvolve.
    /// </summary>
    protected bool isMenuActive;
    protected StateMachine<PopupController.States> state;
    protected BaseItem displayedItem;
    protected Vector3 ItemRarityOriginPos;
    protected MonsterVisuals hatchMonsterVisuals;
    protected EShift shift;

    public bool IsOpen {
        get {
            return this.state.IsState(PopupController.States.Opening) || this.state.IsState(PopupController.States.Open);
        }
    }

    /// <summary>
    /// Looked up through UIController on every access rather than cached.
    /// </summary>
    public static PopupController Instance {
        get {
            return UIController.Instance.PopupController;
        }
    }

    /// <summary>
    /// Shows the popup without buttons. HideMenu clears isMenuActive, so Update closes the popup on
    /// either the confirm or the cancel key and then runs confirmDelegate. HideMenu must run before
    /// SetIsHatchOrEvolve, which reads that flag and places the description at y 0.
    /// </summary>
    public void ShowMessage(string headline, string message, PopupController.PopupDelegate confirmDelegate = null) {
        message = GameDefines.ReplaceTextHighlights(message);
        this.Header.text = headline;
        this.Description.text = message;
        this.ItemRarity.text = string.Empty;
        this.HideMenu();
        this.HideItemMenu();
        this.SetIsHatchOrEvolve(false, false);
        this.confirmDelegate = confirmDelegate;
        this.Open();
    }

    /// <summary>
    /// The caller's confirmDelegate is kept in completeHatchingDelegate, and the Confirm button is
    /// pointed at the hatch animation instead. A null evolveFromMonster means hatching from an egg;
    /// otherwise the popup shows an evolution from that monster.
    /// </summary>
    public void ShowHatchRequest(string headline, string message, PopupController.PopupDelegate confirmDelegate, PopupController.PopupDelegate declineDelegate, Monster monster, EShift shift, Monster evolveFromMonster = null) {
        message = GameDefines.ReplaceTextHighlights(message);
        this.Header.text = headline;
        this.Description.text = message;
        this.shift = shift;

        if (evolveFromMonster == null) {
            this.confirmDelegate = new PopupController.PopupDelegate(this.OnConfirmHatching);
        } else {
            this.confirmDelegate = new PopupController.PopupDelegate(this.OnConfirmEvolving);
        }

        this.declineDelegate = declineDelegate;
        this.completeHatchingDelegate = confirmDelegate;
        this.ItemRarity.text = string.Empty;
        this.UpdateMenu(true);
        this.HideItemMenu();
        this.SetIsHatchOrEvolve(evolveFromMonster == null, evolveFromMonster != null);
        this.hatchMonsterVisuals.ShiftOverride = shift;
        this.FromMonster.gameObject.SetActive(evolveFromMonster != null);

        if (evolveFromMonster != null) {
            this.FromMonster.Shift = shift;
            this.FromMonster.SetSprite(evolveFromMonster.GetComponent<tk2dClippedSprite>().Collection, evolveFromMonster.GetComponent<tk2dClippedSprite>().spriteId);
            this.FromMonsterAnimator.Library = evolveFromMonster.GetComponent<tk2dSpriteAnimator>().Library;
            this.FromMonsterAnimator.Play("idle");
            Vector3 new_position = this.Egg.transform.localPosition;
            // Uses the same vertical offset as the target monster below: half the difference
            // between Monster's and Egg's untrimmed heights, added to Egg's y.
            new_position.y = Mathf.Round(new_position.y + (this.Monster.GetUntrimmedBounds().size.y - this.Egg.GetUntrimmedBounds().size.y) / 2f);
            this.FromMonster.transform.localPosition = new_position;
            this.evolveFromMonster = evolveFromMonster;
        }

        this.Monster.Shift = shift;
        this.Monster.SetSprite(monster.GetComponent<tk2dClippedSprite>().Collection, monster.GetComponent<tk2dClippedSprite>().spriteId);
        this.MonsterAnimator.Library = monster.GetComponent<tk2dSpriteAnimator>().Library;
        this.MonsterAnimator.Play("idle");
        // Places the monster relative to the egg. Example: egg at y 0, monster 48 high and egg 32
        // high gives round(0 + 16 / 2) = 8. Rounding keeps the sprite on a whole unit.
        Vector3 new_position1 = this.Egg.transform.localPosition;
        new_position1.y = Mathf.Round(new_position1.y + (this.Monster.GetUntrimmedBounds().size.y - this.Egg.GetUntrimmedBounds().size.y) / 2f);
        this.Monster.transform.localPosition = new_position1;
        this.hatchMonster = monster;

        // Any shift other than Normal or Light uses the DarkEgg sprite.
        if (shift == EShift.Normal) {
            this.Egg.SetSprite("BaseEgg");
        } else if (shift == EShift.Light) {
            this.Egg.SetSprite("LightEgg");
        } else {
            this.Egg.SetSprite("DarkEgg");
        }

        this.Open();
    }

    /// <summary>
    /// Shows both buttons; declineDelegate is optional, and cancelling with no decline delegate
    /// simply closes.
    /// </summary>
    public void ShowRequest(string headline, string message, PopupController.PopupDelegate confirmDelegate, PopupController.PopupDelegate declineDelegate = null) {
        message = GameDefines.ReplaceTextHighlights(message);
        this.Header.text = headline;
        this.Description.text = message;
        this.confirmDelegate = confirmDelegate;
        this.declineDelegate = declineDelegate;
        this.ItemRarity.text = string.Empty;
        this.UpdateMenu(true);
        this.HideItemMenu();
        this.SetIsHatchOrEvolve(false, false);
        this.Open();
    }

    /// <summary>
    /// Example: quantity 3 gives "3x " followed by the highlight code and the item name; a quantity
    /// of 1 or less gets no prefix. The item is kept in displayedItem so its tooltip opens once the
    /// opening animation finishes.
    /// </summary>
    public void ShowReceiveItem(BaseItem item, int quantity, bool isChest = false, PopupController.PopupDelegate confirmDelegate = null) {
        string message = string.Empty;
        this.Header.text = Utils.LOCA("Treasure", ELoca.UI);
        string quantity_string = string.Empty;

        if (quantity > 1) {
            quantity_string = quantity_string + quantity + "x ";
        }

        quantity_string = quantity_string + GameDefines.ColorCodeTextHighlight + item.GetName();
        message = string.Format(Utils.LOCA("Obtained {0}", ELoca.UI), quantity_string);
        this.confirmDelegate = confirmDelegate;
        this.Description.text = message;
        this.displayedItem = item;
        this.ItemRarity.text = string.Empty;
        this.HideMenu();
        this.HideItemMenu();
        this.SetIsHatchOrEvolve(false, false);
        this.Open();
    }

    /// <summary>
    /// Builds ItemMenuList as an optional gold row, then the rare items, then the common items,
    /// each walked from the end of its list, then a Continue row. Each item row adds one line to
    /// the rarity column beside it. rareItems may be null; commonItems is read without a null
    /// check.
    /// </summary>
    public void ShowRewards(System.Collections.Generic.List<InventoryItem> commonItems, System.Collections.Generic.List<InventoryItem> rareItems, int gold, PopupController.PopupDelegate confirmDelegate, bool showRarities = true) {
        this.Header.text = Utils.LOCA("Reward", ELoca.UI);
        string rarities_text = string.Empty;
        this.ItemMenuList.Clear();

        if (gold > 0) {
            MenuListItem gold_item = this.ItemMenuList.AddTextItem(gold + GameDefines.FormatTextAsGold("G"));
            gold_item.SetTextAnchor(TextAnchor.MiddleCenter);
            this.ItemRarity.transform.localPosition = this.ItemRarityOriginPos;
        } else {
            // Without a gold row, the rarity column moves up 9 units.
            this.ItemRarity.transform.localPosition = this.ItemRarityOriginPos + Vector3.up * 9f;
        }

        if (rareItems != null) {
            for (int i = rareItems.Count - 1; i >= 0; i--) {
                MenuListItem item = this.ItemMenuList.AddDisplayable(rareItems[i]);
                item.SetTextAnchor(TextAnchor.MiddleLeft);
                rarities_text = Utils.AddNewLine(rarities_text, GameDefines.FormatTextAsInfo("rare"));
            }
        }

        for (int i = commonItems.Count - 1; i >= 0; i--) {
            MenuListItem item = this.ItemMenuList.AddDisplayable(commonItems[i]);
            item.SetTextAnchor(TextAnchor.MiddleLeft);
            rarities_text = Utils.AddNewLine(rarities_text, GameDefines.FormatTextAsGray("common"));
        }

        MenuListItem close_item = this.ItemMenuList.AddTextItem("Continue");
        close_item.SetTextAnchor(TextAnchor.MiddleCenter);

        // A null argument leaves the stored confirmDelegate as it was, which after a Close is
        // null.
        if (confirmDelegate != null) {
            this.confirmDelegate = confirmDelegate;
        }

        this.HideMenu();
        this.ItemMenuList.Open(true);
        // Preselects the row at DisplayableItemCount - 1.
        this.ItemMenuList.SelectByIndex(this.ItemMenuList.DisplayableItemCount - 1);
        this.SetIsHatchOrEvolve(false, false);
        // Marks a menu as active so Update's raw key handling stays off; selection goes through
        // OnItemMenuListSelected.
        this.isMenuActive = true;
        this.Description.text = string.Empty;
        this.ItemRarity.text = rarities_text;
        this.ItemRarity.gameObject.SetActive(showRarities);
        // The border thickness is kept fixed while the inner box height follows the list. Example:
        // outer 200x120 and inner 190x110 give a 10x10 border; MinBoxSize.y 40 plus a list height
        // of 60 makes the inner box 190x100 and the outer box 200x110, and the header moves by
        // (100 - 110) / 2 = -5.
        Vector2 borderSize = this.originalOuterBoxSize - this.originalInnerBoxSize;
        this.InnerBox.dimensions = new Vector2(this.InnerBox.dimensions.x, this.MinBoxSize.y + this.ItemMenuList.CurrentSize.y);
        this.OuterBox.dimensions = this.InnerBox.dimensions + borderSize;
        this.HeaderBox.transform.localPosition = Utils.VectorChangeY(this.originalHeaderPosition, this.originalHeaderPosition.y + (this.InnerBox.dimensions.y - this.originalInnerBoxSize.y) / 2f);
        // Shifts the list down by half the gap between its total size and its current size.
        Vector3 new_list_position = this.originalItemMenuPosition + Vector3.down * (this.ItemMenuList.TotalSize - this.ItemMenuList.CurrentSize).y / 2f;

        // With the rarity column hidden, the list is centred horizontally.
        if (!showRarities) {
            new_list_position.x = 0f;
        }

        this.ItemMenuList.transform.localPosition = new_list_position;
        this.Open();
    }

    /// <summary>
    /// Selecting any row, not only Continue, closes the popup. The delegate is copied first because
    /// Close clears confirmDelegate.
    /// </summary>
    protected void OnItemMenuListSelected(MenuListItem item) {
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm, 1f, 1f);
        PopupController.PopupDelegate popup_confirmation = this.confirmDelegate;
        this.Close();

        if (popup_confirmation != null) {
            popup_confirmation();
        }
    }

    /// <summary>
    /// Only inventory rows show a tooltip; the gold and Continue rows close it.
    /// </summary>
    protected void OnItemMenuListHovered(MenuListItem item) {

        var inv_item = (item.Displayable as InventoryItem);
        if (inv_item != null) {
            this.ItemTooltip.Open(inv_item.Item, inv_item.Variation);
        } else {
            this.ItemTooltip.Close();
        }
    }

    /// <summary>
    /// Setting Opening starts the state's 0.2-second timeout, which leads to OnOpeningFinished.
    /// </summary>
    protected void Open() {
        this.state.SetState(PopupController.States.Opening);
        UIController.Instance.ShadeLayer.Show(this.gameObject);
        this.gameObject.SetActive(true);
        this.openingAnim.Open(true);
        GameController.Instance.GameState.StartCinematic(this, false);
    }

    /// <summary>
    /// Resets all per-popup data so the next Show starts fresh, and undoes the shade layer and
    /// cinematic that Open started.
    /// </summary>
    protected void Close() {
        this.state.SetState(PopupController.States.Closed);
        this.confirmDelegate = null;
        this.declineDelegate = null;
        this.completeHatchingDelegate = null;
        this.hatchMonster = null;
        this.evolveFromMonster = null;
        this.ItemRarity.text = string.Empty;
        UIController.Instance.ShadeLayer.Hide(this.gameObject);
        this.ItemTooltip.Close();
        this.ItemTooltip.gameObject.SetActive(false);
        this.openingAnim.Close(false);
        GameController.Instance.GameState.EndCinematic(this);
        this.displayedItem = null;
        this.MenuList.Close(true, false);
        this.ItemMenuList.Close(true, false);
        this.hatchMonsterVisuals.Cleanup();
    }

    /// <summary>
    /// With two buttons, Confirm sits at x -40 and Cancel at x 40; on its own, Confirm is centred.
    /// Cancel is made unselectable when hidden, which OnMenuSelectionCancelled uses to treat a
    /// cancel as a confirm.
    /// </summary>
    protected void UpdateMenu(bool hasCancelButton) {
        this.isMenuActive = true;
        this.CancelButton.IsSelectable = hasCancelButton;
        this.CancelButton.gameObject.SetActive(hasCancelButton);
        this.ConfirmButton.gameObject.SetActive(true);

        if (hasCancelButton) {
            this.ConfirmButton.transform.localPosition = new Vector3(-40f, 0f, -0.1f);
            this.CancelButton.transform.localPosition = new Vector3(40f, 0f, -0.1f);
        } else {
            this.ConfirmButton.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        }

        this.MenuList.Open(true);
    }

    /// <summary>
    /// Hides the buttons and clears isMenuActive without closing MenuList.
    /// </summary>
    protected void HideMenu() {
        this.isMenuActive = false;
        this.CancelButton.gameObject.SetActive(false);
        this.ConfirmButton.gameObject.SetActive(false);
    }

    protected void HideItemMenu() {
        this.ItemMenuList.gameObject.SetActive(false);
    }

    /// <summary>
    /// For hatch or evolve, the monster starts at WhiteZeroA and the egg and source monster start
    /// gray, which are the starting colours the confirm tweens use. Example: HatchRequestBoxSize
    /// 190x150 with an original inner box of 190x110 gives a delta of 0x40, so the header moves up
    /// 20, the menu moves down 20 and the description sits at y -10.
    /// </summary>
    protected void SetIsHatchOrEvolve(bool isHatch, bool isEvolve) {
        this.Egg.gameObject.SetActive(isHatch);
        this.FromMonster.gameObject.SetActive(isEvolve);
        this.Monster.gameObject.SetActive(isHatch || isEvolve);

        if (isHatch || isEvolve) {
            this.Monster.color = GameDefines.WhiteZeroA;
            this.Egg.color = GameDefines.Gray;
            this.FromMonster.color = GameDefines.Gray;
            Vector2 new_delta = this.HatchRequestBoxSize - this.originalInnerBoxSize;
            this.InnerBox.dimensions = this.HatchRequestBoxSize;
            this.OuterBox.dimensions = this.originalOuterBoxSize + new_delta;
            this.HeaderBox.transform.localPosition = Utils.VectorChangeY(this.originalHeaderPosition, this.originalHeaderPosition.y + new_delta.y / 2f);
            this.MenuList.RootElement.transform.localPosition = Utils.VectorChangeY(this.originalMenuRootPosition, this.originalMenuRootPosition.y - new_delta.y / 2f);
            this.Description.transform.localPosition = new Vector3(0f, 10f - new_delta.y / 2f, -0.1f);
        } else {
            this.OuterBox.dimensions = this.originalOuterBoxSize;
            this.InnerBox.dimensions = this.originalInnerBoxSize;
            this.HeaderBox.transform.localPosition = this.originalHeaderPosition;
            this.MenuList.RootElement.transform.localPosition = this.originalMenuRootPosition;

            // The description sits 10 units higher when buttons are shown below it.
            if (this.isMenuActive) {
                this.Description.transform.localPosition = new Vector3(0f, 10f, -0.1f);
            } else {
                this.Description.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            }
        }
    }

    /// <summary>
    /// During a hatch request, confirmDelegate starts the animation and completeHatchingDelegate is
    /// set, so the popup stays open. After FinishHatching it is null, so the next Confirm runs the
    /// caller's callback and then closes. Unlike the other paths, the delegate here runs before
    /// Close.
    /// </summary>
    protected void OnMenuItemSelected(MenuListItem item) {
        if (item == this.ConfirmButton) {
            if (this.confirmDelegate != null) {
                this.confirmDelegate();
            }

            if (this.completeHatchingDelegate == null) {
                this.Close();
            }
        } else {
            this.OnMenuSelectionCancelled();
        }
    }

    /// <summary>
    /// When Cancel is not selectable (the single-button mode used after hatching), cancelling acts
    /// as confirming; otherwise it calls the decline delegate. The delegate is captured before
    /// Close clears it.
    /// </summary>
    protected void OnMenuSelectionCancelled() {
        PopupController.PopupDelegate popup_confirmation = null;
        if (!CancelButton.IsSelectable) {
            if (this.confirmDelegate != null) {
                popup_confirmation = this.confirmDelegate;
            }
        } else if (this.declineDelegate != null) {
            popup_confirmation = this.declineDelegate;
        }

        this.Close();

        if (popup_confirmation != null) {
            popup_confirmation();
        }
    }

    /// <summary>
    /// Hides the buttons and plays the hatch: the egg brightens and fades out while the monster
    /// fades in and then settles to gray. Timers break the egg at 1.25 seconds, start the hatched
    /// monster visuals at 1.35 seconds and finish at 2.5 seconds.
    /// </summary>
    protected void OnConfirmHatching() {
        this.MenuList.Close(false, false);
        this.MenuList.RootElement.gameObject.SetActive(false);
        ColorTween.StartTween(this.Egg.gameObject, GameDefines.Gray, GameDefines.White, 0.75f, ColorTween.Type.Linear, 0.5f, false, 0);
        ColorTween.QueueTween(this.Egg.gameObject, GameDefines.White, GameDefines.WhiteZeroA, 0.1f, ColorTween.Type.Linear, 0.1f, false, 0);
        ColorTween.StartTween(this.Monster.gameObject, GameDefines.WhiteZeroA, GameDefines.White, 0.5f, ColorTween.Type.Linear, 1.35f, false, 0);
        ColorTween.QueueTween(this.Monster.gameObject, GameDefines.White, GameDefines.Gray, 0.75f, ColorTween.Type.Linear, 0f, false, 0);
        this.isHatching = true;
        this.hatchingDotsCount = 1;
        this.Description.text = string.Empty;
        Timer.StartTimer(base.gameObject, 1.25f, new Timer.TimeoutFunction(this.PlayEggBreakEffect), false);
        Timer.StartTimer(base.gameObject, 2.5f, new Timer.TimeoutFunction(this.FinishHatching), false);
        this.cloneCount = 0;

        // Each call increments cloneCount, so the five clones start at scales 2 to 6.
        for (int i = 0; i < 5; i++) {
            this.StartClone(false);
        }

        Timer.StartTimer(base.gameObject, 1.35f, new Timer.TimeoutFunction(this.EnableHatchedMonsterVisuals), false);
    }

    /// <summary>
    /// Works like OnConfirmHatching, but the source monster fades instead of the egg, the evolve
    /// sound plays at once, and there is no egg-break effect.
    /// </summary>
    protected void OnConfirmEvolving() {
        this.MenuList.Close(false, false);
        this.MenuList.RootElement.gameObject.SetActive(false);
        ColorTween.StartTween(this.FromMonster.gameObject, GameDefines.Gray, GameDefines.White, 0.75f, ColorTween.Type.Linear, 0.5f);
        ColorTween.QueueTween(this.FromMonster.gameObject, GameDefines.White, GameDefines.WhiteZeroA, 0.5f, ColorTween.Type.Linear, 0.1f);
        ColorTween.StartTween(this.Monster.gameObject, GameDefines.WhiteZeroA, GameDefines.White, 0.5f, ColorTween.Type.Linear, 1.35f);
        ColorTween.QueueTween(this.Monster.gameObject, GameDefines.White, GameDefines.Gray, 0.75f, ColorTween.Type.Linear, 0f);
        this.isHatching = true;
        this.hatchingDotsCount = 1;
        this.Description.text = string.Empty;
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXEvolve, 1f, 1f);
        Timer.StartTimer(base.gameObject, 2.5f, new Timer.TimeoutFunction(this.FinishHatching));
        this.cloneCount = 0;

        for (int i = 0; i < 5; i++) {
            this.StartClone(true);
        }

        Timer.StartTimer(base.gameObject, 1.35f, new Timer.TimeoutFunction(this.EnableHatchedMonsterVisuals));
    }

    protected void EnableHatchedMonsterVisuals() {
        this.hatchMonsterVisuals.Init(this.hatchMonster, this.MonsterAnimator, true);
    }

    /// <summary>
    /// Spawns the particle effect at the egg's world position; the added ParticleAutoDestroyer
    /// handles its removal.
    /// </summary>
    protected void PlayEggBreakEffect() {
        GameObject particle_effect = Object.Instantiate(this.EggBreaksParticleEffect);
        particle_effect.transform.position = this.Egg.transform.position;
        particle_effect.AddComponent<ParticleAutoDestroyer>();
        SFXController.Instance.PlaySFX(SFXController.Instance.SFXEggBreaks, 1f, 1f);
    }

    /// <summary>
    /// Creates a temporary copy of the egg, or of the source monster when evolving, under the same
    /// parent. It sits behind the original at z + 0.09 - 0.01 * cloneCount, so clone 0 is at +0.09
    /// and clone 4 at +0.05. It shrinks from scale 2 + cloneCount to 1 while fading towards gray at
    /// 25% alpha, and is destroyed after 1.25 seconds.
    /// </summary>
    void StartClone(bool isEvolving) {
        GameObject egg_clone = new GameObject();
        tk2dSprite egg_clone_sprite = egg_clone.AddComponent<tk2dSprite>();

        if (isEvolving) {
            egg_clone_sprite.SetSprite(this.FromMonster.Collection, this.FromMonster.spriteId);
            egg_clone_sprite.Shift = this.FromMonster.Shift;
            tk2dSpriteAnimator animator = egg_clone.AddComponent<tk2dSpriteAnimator>();
            animator.Library = this.FromMonster.GetComponent<tk2dSpriteAnimator>().Library;
            animator.Play("idle");
            egg_clone.transform.SetParent(this.FromMonster.transform.parent, false);
            egg_clone.transform.localPosition = this.FromMonster.transform.localPosition + new Vector3(0f, 0f, 0.09f - 0.01f * this.cloneCount);
        } else {
            egg_clone_sprite.SetSprite(this.Egg.Collection, this.Egg.spriteId);
            egg_clone.transform.SetParent(this.Egg.transform.parent, false);
            egg_clone.transform.localPosition = this.Egg.transform.localPosition + new Vector3(0f, 0f, 0.09f - 0.01f * this.cloneCount);
        }

        Vector3 startScale = Vector2.one * (2f + this.cloneCount);
        ColorTween.StartTween(egg_clone, GameDefines.GrayZeroA, GameDefines.GrayAlpha(0.25f), 1.5f, ColorTween.Type.Linear, 0f, false, 0);
        ScaleTween.StartTween(egg_clone, startScale, Vector2.one, 1f, ScaleTween.Type.Accelerated, 0f);
        egg_clone.AddComponent<AutoDestroyer>().DestroyTimer = 1.25f;
        this.cloneCount++;
    }

    /// <summary>
    /// Counts 1, 2 and 3 produce ".", ". ." and ". . .". It reschedules itself every 0.6 seconds
    /// until the count reaches 4.
    /// </summary>
    protected void UpdateHatchingText() {
        string hatching_text = ".";

        for (int i = 1; i < this.hatchingDotsCount; i++) {
            hatching_text += " .";
        }

        this.Description.text = hatching_text;
        this.hatchingDotsCount++;

        if (this.hatchingDotsCount < 4) {
            Timer.StartTimer(base.gameObject, 0.6f, new Timer.TimeoutFunction(this.UpdateHatchingText), false);
        }
    }

    /// <summary>
    /// Moves the caller's callback into confirmDelegate and clears completeHatchingDelegate, so the
    /// next Confirm closes the popup. UpdateMenu(false) leaves a single button with Cancel
    /// unselectable, so cancelling also confirms. The monster name gets the shift wording and is
    /// placed in the hatch or evolve message.
    /// </summary>
    protected void FinishHatching() {
        this.isHatching = false;
        this.confirmDelegate = this.completeHatchingDelegate;
        this.completeHatchingDelegate = null;
        this.MenuList.RootElement.gameObject.SetActive(true);
        this.UpdateMenu(false);
        this.MenuList.Open(true);
        string name = GameDefines.FormatTextAsInfo(this.hatchMonster.GetName());

        if (this.shift == EShift.Light) {
            name = string.Format(Utils.LOCA("light-shifted {0}", ELoca.UI), name);
        } else if (this.shift == EShift.Dark) {
            name = string.Format(Utils.LOCA("dark-shifted {0}", ELoca.UI), name);
        }

        if (this.evolveFromMonster != null) {
            this.Description.text = string.Format(Utils.LOCA("Evolved into {0}!", ELoca.UI), name);
        } else {
            this.Description.text = string.Format(Utils.LOCA("Hatched a {0}!", ELoca.UI), name);
        }
    }

    /// <summary>
    /// Captures the original sizes and positions before Start deactivates the object, and adds the
    /// MonsterVisuals used for the hatched monster.
    /// </summary>
    void Awake() {
        this.ItemTooltip.gameObject.SetActive(true);
        this.state = new StateMachine<PopupController.States>();
        this.state.GetState(PopupController.States.Opening).StateDefaultDuration = 0.2f;
        this.state.GetState(PopupController.States.Opening).TimeoutFunction = new StateFunction(this.OnOpeningFinished);
        this.originalInnerBoxSize = this.InnerBox.dimensions;
        this.originalOuterBoxSize = this.OuterBox.dimensions;
        this.originalHeaderPosition = this.HeaderBox.transform.localPosition;
        this.originalMenuRootPosition = this.MenuList.RootElement.transform.localPosition;
        this.originalItemMenuPosition = this.ItemMenuList.transform.localPosition;
        this.ItemRarityOriginPos = this.ItemRarity.transform.localPosition;
        this.hatchMonsterVisuals = this.Monster.gameObject.AddComponent<MonsterVisuals>();
    }

    // Use this for initialization
    void Start() {
        // The popup starts hidden until Open. Confirm is added to the menu before Cancel.
        this.openingAnim = base.GetComponent<UIOpeningAnim>();
        base.gameObject.SetActive(false);
        this.MenuList.OnItemSelected = new MenuList.ItemSelectedFunction(this.OnMenuItemSelected);
        this.MenuList.OnSelectionCancelled = new MenuList.SelectionCancelledFunction(this.OnMenuSelectionCancelled);
        this.MenuList.AddMenuItem(this.ConfirmButton);
        this.MenuList.AddMenuItem(this.CancelButton);
        this.ItemMenuList.OnItemSelected = new MenuList.ItemSelectedFunction(this.OnItemMenuListSelected);
        this.ItemMenuList.OnItemHovered = new MenuList.ItemHoveredFunction(this.OnItemMenuListHovered);
    }

    void ChangeSize(Vector2 innerBoxSize) {
    }

    // Update is called once per frame
    void Update() {
        // Ticking the state machine is what moves Opening to Open. The raw key path runs only when
        // no menu is active and cinematic input is allowed, and it also accepts keys during
        // Opening.
        this.state.Update();

        if (!this.isMenuActive && GameController.Instance.GameState.IsInputAllowed(GameStateManager.GameStates.Cinematic)) {
            if (this.state.IsState(PopupController.States.Open) || this.state.IsState(PopupController.States.Opening)) {
                if (InputController.Instance.GetKeyDown(EInputType.Confirm) || InputController.Instance.GetKeyDown(EInputType.Cancel)) {
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm, 1f, 1f);
                    PopupController.PopupDelegate popup_confirmation = this.confirmDelegate;
                    this.Close();

                    if (popup_confirmation != null) {
                        popup_confirmation();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A received item's tooltip opens only once the opening finishes, with variation 0.
    /// </summary>
    void OnOpeningFinished() {
        this.state.SetState(PopupController.States.Open);

        if (this.displayedItem != null) {
            this.ItemTooltip.Open(this.displayedItem, 0);
        }
    }
}
