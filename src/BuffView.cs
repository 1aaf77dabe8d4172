/*
 * Shows a monster's buff and debuff state: one icon slot for buffs, one for debuffs, and a row of
 * special-buff views. Init hooks the handlers into the monster's BuffManager, whose callbacks then
 * drive everything. A newly added buff or debuff is shown highlighted, with a pulse and a sound,
 * for half a second. Additions that arrive during a highlight wait in a queue. Once the highlights
 * are done, the timers in Update keep each slot cycling through every type the monster holds, one
 * second each.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffView : MonoBehaviour {
    const float BuffDisplayTime = 1f;
    const float HighlightDisplayTime = 0.5f;

    public tk2dSprite BuffIcon;
    public tk2dSprite DebuffIcon;
    public tk2dTextMesh DebuffStacks;
    public tk2dTextMesh BuffStacks;
    public GameObject SpecialBuffPrefab;
    public GameObject SpecialBuffRoot;

    Monster monster;
    /// <summary>
    /// Last type put in the buff slot. It is also where DisplayNextBuff's round-robin search
    /// starts, so it keeps its value while the icon is hidden.
    /// </summary>
    BuffManager.BuffType currentDisplayedBuff;
    BuffManager.DebuffType currentDisplayedDebuff;
    /// <summary>
    /// True while the slot shows a fresh addition; new additions are queued instead of interrupting
    /// it.
    /// </summary>
    bool isDisplayingHighlightedBuff;
    bool isDisplayingHighlightedDebuff;
    /// <summary>
    /// Seconds left for the current icon. Update acts only while this is above zero, and every
    /// DisplayBuff call sets it again, so the cycle keeps itself going.
    /// </summary>
    float CurrentBuffDisplayTimer;
    float CurrentDebuffDisplayTimer;
    /// <summary>
    /// Captured in Awake. UpdateBuffPositions uses them for the two-icon layout, and their midpoint
    /// when only one icon shows.
    /// </summary>
    Vector3 originalBuffPos;
    Vector3 originalDebuffPos;

    /// <summary>
    /// Pending highlights in arrival order. Each keeps the stack count read when it was added, so
    /// the pulse shows the count of that moment even if stacks change later.
    /// </summary>
    List<BuffQueueEntry> highlightQueue = new List<BuffQueueEntry>();
    List<DebuffQueueEntry> debuffHighlightQueue = new List<DebuffQueueEntry>();
    List<SpecialBuffView> specialBuffs = new List<SpecialBuffView>();

    struct BuffQueueEntry {
        public BuffManager.BuffType BuffType;
        public int stackCount;
    }

    struct DebuffQueueEntry {
        public BuffManager.DebuffType DebuffType;
        public int stackCount;
    }

    /// <summary>
    /// The callbacks are assigned rather than added, so the BuffManager reports to this view alone.
    /// Both icons start hidden until the first event.
    /// </summary>
    public void Init(Monster monster) {
        this.monster = monster;
        monster.BuffManager.OnBuffAdded = new BuffManager.BuffStateChangedFunction(OnBuffAdded);
        monster.BuffManager.OnBuffRemoved = new BuffManager.BuffStateChangedFunction(OnBuffRemoved);
        monster.BuffManager.OnDebuffAdded = new BuffManager.DebuffStateChangedFunction(OnDebuffAdded);
        monster.BuffManager.OnDebuffRemoved = new BuffManager.DebuffStateChangedFunction(OnDebuffRemoved);
        monster.BuffManager.OnSpecialBuffsChanged = new BuffManager.SpecialBuffStateChanged(OnSpecialBuffsChanged);
        monster.BuffManager.OnBuffsCleared = new BuffManager.BuffsCleared(CleanUp);
        BuffIcon.gameObject.SetActive(false);
        DebuffIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Also used as the BuffsCleared callback. Zeroing the timers stops Update from cycling, and
    /// clearing the queues keeps old highlights from coming back.
    /// </summary>
    public void CleanUp() {
        CurrentBuffDisplayTimer = 0;
        CurrentDebuffDisplayTimer = 0;
        isDisplayingHighlightedBuff = false;
        isDisplayingHighlightedDebuff = false;
        highlightQueue.Clear();
        debuffHighlightQueue.Clear();
        for (int i = specialBuffs.Count - 1; i >= 0; i--) {
            Destroy(specialBuffs[i].gameObject);
        }
        specialBuffs.Clear();
        DebuffIcon.gameObject.SetActive(false);
        BuffIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example: with the buff icon at (-8,0,0) and the debuff icon at (8,0,0), a lone visible icon
    /// moves to (0,0,0). This must rerun whenever an icon is shown or hidden, which is why every
    /// display path ends with it.
    /// </summary>
    protected void UpdateBuffPositions() {
        if (BuffIcon.gameObject.activeSelf && DebuffIcon.gameObject.activeSelf) {
            BuffIcon.transform.localPosition = originalBuffPos;
            DebuffIcon.transform.localPosition = originalDebuffPos;
        } else if (BuffIcon.gameObject.activeSelf) {
            BuffIcon.transform.localPosition = (originalBuffPos + originalDebuffPos) / 2f;
        } else if (DebuffIcon.gameObject.activeSelf) {
            DebuffIcon.transform.localPosition = (originalBuffPos + originalDebuffPos) / 2f;
        }

        // The special-buff row sits higher when an icon occupies the row below it.
        if (BuffIcon.gameObject.activeSelf || DebuffIcon.gameObject.activeSelf) {
            SpecialBuffRoot.transform.localPosition = new Vector3(0, 21, 0);
        } else {
            SpecialBuffRoot.transform.localPosition = new Vector3(0, 9, 0);
        }
    }

    /// <summary>
    /// Syncs the views with BuffManager.SpecialBuffs in three passes. First it creates views for
    /// new entries. Then it drops views whose type is no longer present. Last it pulses changed
    /// views and lays out the survivors.
    /// </summary>
    public void OnSpecialBuffsChanged() {
        foreach (SpecialBuff specialBuff in monster.BuffManager.SpecialBuffs) {
            GetSpecialBuffView(specialBuff);
        }

        // Runs backwards so RemoveAt does not shift entries not yet visited.
        for (int i = specialBuffs.Count - 1; i >= 0; i--) {
            if (monster.BuffManager.GetSpecialBuff(specialBuffs[i].SpecialBuff.BuffType) == null) {
                Destroy(specialBuffs[i].gameObject);
                specialBuffs.RemoveAt(i);
            }
        }

        for (int i = specialBuffs.Count - 1; i >= 0; i--) {
            // A differing stack count means the buff was just applied or restacked. UpdateVisuals
            // then gets the view's index and the total count for layout.
            if (specialBuffs[i].VisibleStacks != specialBuffs[i].SpecialBuff.Stacks) {
                ScaleTween.StartTween(specialBuffs[i].gameObject, Vector2.one, Vector2.one * 2f, 0.5f, ScaleTween.Type.PulseOnce, 0f);
                GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXBuffApply, 0.35f, 1f);
            }
            specialBuffs[i].UpdateVisuals(i, specialBuffs.Count);
        }

        UpdateBuffPositions();
    }

    /// <summary>
    /// Views are matched by reference to the SpecialBuff object. With no match, a new view is
    /// instantiated under SpecialBuffRoot, and passing false to SetParent keeps its local
    /// transform.
    /// </summary>
    SpecialBuffView GetSpecialBuffView(SpecialBuff specialBuff) {
        foreach (SpecialBuffView view in specialBuffs) {
            if (view.SpecialBuff == specialBuff) {
                return view;
            }
        }

        SpecialBuffView newView = Instantiate<GameObject>(SpecialBuffPrefab).GetComponent<SpecialBuffView>();
        newView.transform.SetParent(SpecialBuffRoot.transform, false);
        newView.SpecialBuff = specialBuff;
        specialBuffs.Add(newView);
        return newView;
    }

    public void OnBuffAdded(BuffManager.BuffType buffType) {
        if (isDisplayingHighlightedBuff) {
            BuffQueueEntry entry;
            entry.BuffType = buffType;
            entry.stackCount = monster.BuffManager.GetBuffStacks(buffType);
            highlightQueue.Add(entry);
        } else {
            // Nothing is highlighted right now, so the new buff replaces whatever the cycle was
            // showing.
            DisplayBuff(buffType, true, monster.BuffManager.GetBuffStacks(buffType));
        }
    }

    public void OnBuffRemoved(BuffManager.BuffType buffType) {
        // A removed type that isn't on screen needs no action; the cycle skips it when it comes
        // round.
        if (currentDisplayedBuff == buffType) {
            if (monster.BuffManager.HasAnyBuffs()) {
                // Moves on from the removed type's index to the next type still held.
                DisplayNextBuff((int)currentDisplayedBuff);
            } else {
                BuffIcon.gameObject.SetActive(false);
                UpdateBuffPositions();
            }
        }
    }

    /// <summary>
    /// A stackCount of -1 or 0 leaves the stack text as it was; Update relies on this when it turns
    /// a highlight into a normal display of the same buff. The text shows only at 2 or more stacks.
    /// </summary>
    void DisplayBuff(BuffManager.BuffType buffType, bool highlight, int stackCount) {
        BuffIcon.gameObject.SetActive(true);
        currentDisplayedBuff = buffType;
        isDisplayingHighlightedBuff = highlight;
        BuffIcon.SetSprite(BuffManager.GetBuffIcon(buffType));
        if (stackCount > 0) {
            BuffStacks.gameObject.SetActive(stackCount > 1);
            BuffStacks.text = stackCount.ToString();
        }
        if (highlight) {
            ScaleTween.StartTween(BuffIcon.gameObject, Vector2.one, Vector2.one * 2f, 0.5f, ScaleTween.Type.PulseOnce, 0f);
            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXBuffApply, 0.35f, 1f);
            CurrentBuffDisplayTimer = HighlightDisplayTime;
        } else {
            CurrentBuffDisplayTimer = BuffDisplayTime;
        }
        UpdateBuffPositions();
    }

    /// <summary>
    /// Mirrors OnBuffAdded for the debuff slot and its own queue.
    /// </summary>
    public void OnDebuffAdded(BuffManager.DebuffType debuffType) {
        if (isDisplayingHighlightedDebuff) {
            DebuffQueueEntry entry;
            entry.DebuffType = debuffType;
            entry.stackCount = monster.BuffManager.GetDebuffStacks(debuffType);
            debuffHighlightQueue.Add(entry);
        } else {
            DisplayDebuff(debuffType, true, monster.BuffManager.GetDebuffStacks(debuffType));
        }
    }

    public void OnDebuffRemoved(BuffManager.DebuffType debuffType) {
        if (currentDisplayedDebuff == debuffType) {
            if (monster.BuffManager.HasAnyDebuffs()) {
                DisplayNextDebuff((int)currentDisplayedDebuff);
            } else {
                DebuffIcon.gameObject.SetActive(false);
                UpdateBuffPositions();
            }
        }
    }

    /// <summary>
    /// Same as DisplayBuff for the debuff slot, with its own sound and volume.
    /// </summary>
    void DisplayDebuff(BuffManager.DebuffType debuffType, bool highlight, int stackCount) {
        DebuffIcon.gameObject.SetActive(true);
        currentDisplayedDebuff = debuffType;
        isDisplayingHighlightedDebuff = highlight;
        DebuffIcon.SetSprite(BuffManager.GetDebuffIcon(debuffType));
        if (stackCount > 0) {
            DebuffStacks.gameObject.SetActive(stackCount > 1);
            DebuffStacks.text = stackCount.ToString();
        }
        if (highlight) {
            ScaleTween.StartTween(DebuffIcon.gameObject, Vector2.one, Vector2.one * 2f, 0.5f, ScaleTween.Type.PulseOnce, 0f);
            GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXDebuffApply, 0.6f, 1f);
            CurrentDebuffDisplayTimer = HighlightDisplayTime;
        } else {
            CurrentDebuffDisplayTimer = BuffDisplayTime;
        }
        UpdateBuffPositions();
    }

    /// <summary>
    /// Read before any repositioning, so these are the prefab's layout positions.
    /// </summary>
    void Awake() {
        originalBuffPos = BuffIcon.transform.localPosition;
        originalDebuffPos = DebuffIcon.transform.localPosition;
    }

    /// <summary>
    /// When the buff timer runs out, the next queued highlight is shown if there is one. Else, if a
    /// highlight just ended, the same buff stays unhighlighted for another second. Else the slot
    /// moves to the next held buff. Example: two buffs added at once — each pulses for 0.5 s, then
    /// the second stays 1 s before the cycle moves on.
    /// </summary>
    void Update() {
        if (CurrentBuffDisplayTimer > 0) {
            CurrentBuffDisplayTimer -= Time.deltaTime;
            if (CurrentBuffDisplayTimer <= 0) {
                if (highlightQueue.Count > 0) {
                    DisplayBuff(highlightQueue[0].BuffType, true, highlightQueue[0].stackCount);
                    highlightQueue.RemoveAt(0);
                } else if (isDisplayingHighlightedBuff) {
                    DisplayBuff(currentDisplayedBuff, false, -1);
                } else {
                    DisplayNextBuff((int)currentDisplayedBuff);
                }
            }
        }

        // Same sequence for the debuff slot.
        if (CurrentDebuffDisplayTimer > 0) {
            CurrentDebuffDisplayTimer -= Time.deltaTime;
            if (CurrentDebuffDisplayTimer <= 0) {
                if (debuffHighlightQueue.Count > 0) {
                    DisplayDebuff(debuffHighlightQueue[0].DebuffType, true, debuffHighlightQueue[0].stackCount);
                    debuffHighlightQueue.RemoveAt(0);
                } else if (isDisplayingHighlightedDebuff) {
                    DisplayDebuff(currentDisplayedDebuff, false, -1);
                } else {
                    DisplayNextDebuff((int)currentDisplayedDebuff);
                }
            }
        }
    }

    /// <summary>
    /// Round-robin search over the enum indices. It starts after currentBuff, wraps to 0 at
    /// BuffTypeCount, and recurses until it finds a held type. Example: with 5 types, current 3 and
    /// only type 1 held, it tries 4, wraps to 0, then shows 1.
    /// </summary>
    void DisplayNextBuff(int currentBuff) {
        // With no buffs at all the search has nothing to stop on, so the icon is hidden instead.
        if (!monster.BuffManager.HasAnyBuffs()) {
            BuffIcon.gameObject.SetActive(false);
            UpdateBuffPositions();
            return;
        }
        int nextBuff = currentBuff + 1;
        if (nextBuff >= BuffManager.BuffTypeCount) {
            nextBuff = 0;
        }
        if (monster.BuffManager.HasBuff((BuffManager.BuffType)nextBuff)) {
            BuffManager.BuffType buffType = (BuffManager.BuffType)nextBuff;
            DisplayBuff(buffType, false, monster.BuffManager.GetBuffStacks(buffType));
        } else {
            DisplayNextBuff(nextBuff);
        }
    }

    /// <summary>
    /// Debuff counterpart of DisplayNextBuff, wrapping at DebuffTypeCount.
    /// </summary>
    void DisplayNextDebuff(int currentDebuff) {
        if (!monster.BuffManager.HasAnyDebuffs()) {
            DebuffIcon.gameObject.SetActive(false);
            UpdateBuffPositions();
            return;
        }
        int nextDebuff = currentDebuff + 1;
        if (nextDebuff >= BuffManager.DebuffTypeCount) {
            nextDebuff = 0;
        }
        if (monster.BuffManager.HasDebuff((BuffManager.DebuffType)nextDebuff)) {
            BuffManager.DebuffType debuffType = (BuffManager.DebuffType)nextDebuff;
            DisplayDebuff(debuffType, false, monster.BuffManager.GetDebuffStacks(debuffType));
        } else {
            DisplayNextDebuff(nextDebuff);
        }
    }
}
