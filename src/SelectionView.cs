/*
 * Draws four corner arrows around a selectable target and makes the target pulse with an endless
 * color tween. A StateMachine runs three states: Intro slides the arrows in, Idle makes them track
 * the target, and Moving glides them from the old target to the new one. Update advances dTimeAcc,
 * which drives the arrows' sideways bob, and ticks the machine. Init must run before SetEnabled or
 * SetTarget, since both index the arrow list it creates. SetLocked freezes the bob and stops the
 * pulse on the current target object.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectionView : MonoBehaviour {

    public enum States
    {
        Intro,
        Idle,
        Moving
    }

    protected const int SELECTION_ARROW_COUNT = 4;

    protected const float MovingTime = 0.08f;
    protected const float IntroTime = 0.1f;

    protected const float AnimDuration = 0.5f;
    protected const float ArrowAnimDistance = 2.0f;

    /// <summary>
    /// Start color of the pulse on living targets; the pulse runs between this and gray.
    /// </summary>
    public Color GlowingColor = new Color(0.75f, 0.75f, 0.75f, 1.0f);

    protected bool useRecursiveColorTween = true;

    protected List<tk2dSprite> selectionArrows;
    protected ISelectionViewSelectable target;
    protected GameObject targetGO;
    protected ISelectionViewSelectable oldTarget;
    protected float dTimeAcc;

    protected bool isLocked;

    public bool UseRecursiveColorTween
    {
        get { return useRecursiveColorTween;  }
        set { useRecursiveColorTween = value; }
    }

    public GameObject ColorTweenTarget
    {
        get;
        protected set;
    }

    public StateMachine<States> State { get; set; }

    #region Init
    /// <summary>
    /// Intro and Moving end by themselves after their default duration and fall back to Idle. Idle
    /// has no duration and runs until the state is changed.
    /// </summary>
    void Awake()
    {
        State = new StateMachine<States>();

        State.GetState(States.Intro).StateDefaultDuration = IntroTime;
        State.GetState(States.Intro).FollowUpState = States.Idle;
        State.GetState(States.Intro).UpdateFunction = StateIntro;

        State.GetState(States.Idle).UpdateFunction = StateIdle;

        State.GetState(States.Moving).StateDefaultDuration = MovingTime;
        State.GetState(States.Moving).FollowUpState = States.Idle;
        State.GetState(States.Moving).UpdateFunction = StateMoving;
    }

    public void Init()
    {


        // Arrows are built once. Index 0 is unflipped, 1 is flipped in X, 2 in Y and 3 in both,
        // matching the xFlipped and yFlipped flags the other methods derive from the index.
        if (selectionArrows == null)
        {
            selectionArrows = new List<tk2dSprite>();
            for (int i = 0; i < SELECTION_ARROW_COUNT; i++)
            {
                GameObject arrow = Instantiate(Prefabs.Instance.SelectionArrow);
                arrow.transform.SetParent(transform, false);
                arrow.transform.localScale = Vector3.one;
                selectionArrows.Add(arrow.GetComponent<tk2dSprite>());
                selectionArrows[i].gameObject.SetActive(false);
            }

            selectionArrows[1].FlipX = true;
            selectionArrows[2].FlipY = true;
            selectionArrows[3].FlipX = true;
            selectionArrows[3].FlipY = true;
        }
    }
    #endregion

    void Update()
    {
        dTimeAcc += Time.deltaTime;
        State.Update();
    }

    /// <summary>
    /// Disabling stops the pulse on the current target and forgets it, so the next SetTarget plays
    /// the intro again; a slide under way ends with it.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        if (!enabled)
        {
            if (targetGO != null)
            {
                EndTween(targetGO);
            }

            targetGO = null;
            target = null;
            State.SetState(States.Idle);
        }
        else
        {
            // Enabling always clears the lock, so SetLocked(true) does not survive a re-enable.
            isLocked = false;
        }

        for (int i = 0; i < SELECTION_ARROW_COUNT; i++)
        {
            selectionArrows[i].gameObject.SetActive(enabled);
        }
    }

    public void SetLocked(bool isLocked)
    {
        // Before Init has built the arrows, a lock request is ignored entirely.
        if (selectionArrows == null)
        {
            return;
        }

        this.isLocked = isLocked;
        

        if (isLocked)
        {
            if (targetGO != null)
            {
                ColorTween.EndTween(targetGO, false);
            }
        }
        else
        {
            // Unlocking restarts the pulse on the current target.
            StartTween();
        }
    }

    public void SetTarget(ISelectionViewSelectable target, bool animate)
    {
        // A null current target means the view is fresh, cleared or was disabled, so the intro
        // plays.
        if (this.target == null)
        {
            State.SetState(States.Intro, 0);
        }

        oldTarget = this.target;
        this.target = target;
        // target must be a non-null MonoBehaviour, since its gameObject is read here.
        targetGO = ((MonoBehaviour)target).gameObject;
        SetEnabled(true);

        // Setting the same target again ends its pulse here, and StartTween below starts it
        // afresh.
        if (oldTarget != null)
        {
            EndTween(((MonoBehaviour)oldTarget).gameObject);
        }

        if (target != null)
        {
            StartTween();

            for (int i = 0; i < SELECTION_ARROW_COUNT; i++)
            {
                // Arrows jump straight to the new corners; with animate set, Moving then lerps
                // them from the old corners each frame.
                selectionArrows[i].transform.position = GetArrowPosition(target, i == 1 || i == 3, i == 2 || i == 3);
            }
        }
        


        // Moving is entered only when there is a previous target to slide from; otherwise an Intro
        // set above keeps running.
        if (animate && oldTarget != null)
        {
            State.SetState(States.Moving, 0);
        }
    }

    /// <summary>
    /// A proxy pulses each of its living monsters, a familiar button gets no pulse, and any other
    /// object pulses itself.
    /// </summary>
    protected void StartTween()
    {
        if (targetGO == null)
        {
            return;
        }

        // All targets are tweened a bit differently
        if (targetGO.GetComponent<AllSelectionProxy>() != null)
        {
            AllSelectionProxy proxy = targetGO.GetComponent<AllSelectionProxy>();
            foreach (Monster target in proxy.GetTargets())
            {
                if (!target.IsDead())
                {
                    StartTweenOnMonster(target.gameObject);
                }
            }
        }
        else if (targetGO.GetComponent<SelectFamiliarButton>() == null)
        {
            StartTweenOnMonster(targetGO);
        }
    }

    protected void StartTweenOnMonster(GameObject go)
    {
        Monster monster = go.GetComponent<Monster>();
        if (monster != null && monster.IsDead())
        {
            // Dead monsters pulse their alpha between 0.25 and 0.75 on white, and ColorTweenTarget
            // is ignored for them.
            ColorTween.StartTween(go, new Color(1.0f, 1.0f, 1.0f, 0.25f), new Color(1.0f, 1.0f, 1.0f, 0.75f), 0.5f, ColorTween.Type.PulseEndless, 0.0f, useRecursiveColorTween);
        }
        else
        {
            // ColorTweenTarget, when set, receives the pulse in place of the target object.
            ColorTween.StartTween(ColorTweenTarget != null ? ColorTweenTarget : go, GlowingColor, Color.gray, 0.5f, ColorTween.Type.PulseEndless, 0.0f, useRecursiveColorTween);
        }
    }

    protected void EndTween(GameObject target)
    {
        if (target == null)
        {
            return;
        }

        if (target.GetComponent<AllSelectionProxy>() != null)
        {
            AllSelectionProxy proxy = target.GetComponent<AllSelectionProxy>();
            foreach (Monster go in proxy.GetTargets())
            {
                if (!go.IsDead())
                {
                    EndTween(go.gameObject);
                }
            }
        }
        else
        {
            if (target.GetComponent<SelectFamiliarButton>() == null)
            {
                ColorTween.EndTween(target, true, useRecursiveColorTween);
                Monster monster = target.GetComponent<Monster>();
                if (monster != null && monster.IsDead())
                {
                    // A dead monster's sprite is left fully transparent once its pulse ends.
                    monster.Sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
            }
        }
    }

    public void ResetAnim()
    {
        dTimeAcc = 0;
    }

    /// <summary>
    /// Places an arrow at a corner of the target's bounding sprite: half the width and height out
    /// from the target position plus the arrow offset, with the vertical half-extent reduced by 2.
    /// Unflipped arrows go toward negative x and y. Sliced and tiled sprites measure by their
    /// dimensions, and others by their untrimmed bounds.
    /// </summary>
    protected Vector3 GetArrowPosition(ISelectionViewSelectable item, bool xFlipped, bool yFlipped)
    {
        float xFlip = xFlipped ? 1 : -1;
        float yFlip = yFlipped ? 1 : -1;

        Vector3 pos = item.GetTargetPosition();
        Vector3 offset = item.GetArrowOffset();

        if (item.GetBoundingSprite() is tk2dSlicedSprite)
        {
            pos.x += (((tk2dSlicedSprite)item.GetBoundingSprite()).dimensions.x / 2 + offset.x) * xFlip;
            pos.y += (((tk2dSlicedSprite)item.GetBoundingSprite()).dimensions.y / 2 - 2 + offset.y) * yFlip;
        }
        else if (item.GetBoundingSprite() is tk2dTiledSprite)
        {
            pos.x += (((tk2dTiledSprite)item.GetBoundingSprite()).dimensions.x / 2 + offset.x) * xFlip;
            pos.y += (((tk2dTiledSprite)item.GetBoundingSprite()).dimensions.y / 2 - 2 + offset.y) * yFlip;
        }
        else
        {
            pos.x += (item.GetBoundingSprite().GetUntrimmedBounds().size.x / 2 + offset.x) * xFlip;
            pos.y += (item.GetBoundingSprite().GetUntrimmedBounds().size.y / 2 - 2 + offset.y) * yFlip;
        }

        if (!isLocked && !State.IsState(States.Intro))
        {
            // Net horizontal shift is -cos(2π·dTimeAcc/0.5)·xFlip, a swing of ±1 unit every 0.5 s.
            // Example: at dTimeAcc 0 a right-side arrow sits 1 unit inward, and at 0.25 it sits 1
            // unit outward. There is no bob during Intro or while locked.
            float animValue = -ArrowAnimDistance/4 * Mathf.Cos((dTimeAcc / AnimDuration) * Mathf.PI * 2);
            pos.x += animValue * xFlip * ArrowAnimDistance;
        }

        // Positions are rounded to whole units, and z is lowered by 0.2 from the target's.
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);

        pos.z -= 0.2f;
        return pos;
    }

    #region States
    private void StateIntro()
    {
        if (target == null)
        {
            return;
        }

        for (int i = 0; i < SELECTION_ARROW_COUNT; i++)
        {
            float xFlip = i == 1 || i == 3 ? 1 : -1;
            // Each arrow starts shifted outward by twice the first arrow's width, shrinking
            // linearly to zero as Intro time passes. Example: halfway through, with arrows 8 units
            // wide, a right-side arrow sits 8 units further right.
            float maxDistance = selectionArrows[0].GetBounds().size.x * xFlip * (1 - State.GetTimePassedInPercent()) * 2;

            selectionArrows[i].transform.position = GetArrowPosition(target, i == 1 || i == 3, i == 2 || i == 3) + (Vector3.right * maxDistance);
        }
        
    }

    private void StateIdle()
    {
        if (target == null)
        {
            return;
        }

        for (int i = 0; i < SELECTION_ARROW_COUNT; i++)
        {
            selectionArrows[i].transform.position = GetArrowPosition(target, i == 1 || i == 3, i == 2 || i == 3);
        }
    }

    protected void StateMoving()
    {
        for (int i = 0; i < SELECTION_ARROW_COUNT; i++)
        {
            // Both endpoints are recomputed every frame, so the slide follows targets that move
            // and includes the bob.
            Vector3 oldArrowPos = GetArrowPosition(oldTarget, i == 1 || i == 3, i == 2 || i == 3);
            Vector3 arrowPos = GetArrowPosition(target, i == 1 || i == 3, i == 2 || i == 3);
            selectionArrows[i].transform.position = Vector3.Lerp(oldArrowPos, arrowPos, State.GetTimePassedInPercent());
        }
    }
    #endregion

    /// <summary>
    /// Forgets both targets without ending their pulses or changing state; the next SetTarget will
    /// play the intro.
    /// </summary>
    public void Clear()
    {
        oldTarget = null;
        target = null;
    }
}
