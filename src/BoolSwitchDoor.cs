/*
 * Opens and closes a door from one or more progress flags. The target state is open when all named
 * flags are set, inverted when IsOpenInitially is true. Start snaps the door to its target state
 * with no sound, and Update compares it with IsOpen each frame. On a change, UpdateState switches
 * the collider, the particles or a position or rotation tween, and plays the sound. Closing waits
 * while a player stands in the stay-open box, but opening is never delayed. Both methods do
 * nothing without a GameController, so OriginalPos is captured only when one exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoolSwitchDoor : MonoBehaviour
{
    public enum EDoorType
    {
        ParticleSystem,
        SlidingGate,
        RotatingGate
    }

    public EDoorType DoorType;
    public string BoolSwitchName;
    public List<string> AdditionalBoolSwitchNames;
    public bool IsOpenInitially;
    public ParticleSystem Particles;
    public BoxCollider2D Collider;
    public AudioClip SFX;

    /// <summary>
    /// Layers searched for the player before an open door may close.
    /// </summary>
    public LayerMask StayOpenCheckMask;
    public BoxCollider2D StayOpenCollider;

    /// <summary>
    /// Local offset added to OriginalPos when a sliding gate is open.
    /// </summary>
    public Vector3 SlidingOffset = new Vector3(0f, 48f, 0f);

    /// <summary>
    /// Last state applied by UpdateState; Update compares it with the flags to find a change.
    /// </summary>
    protected bool IsOpen;
    protected Vector3 OriginalPos;

    /// <summary>
    /// True only when BoolSwitchName and every name in AdditionalBoolSwitchNames are set, because
    /// each extra flag is ANDed in. With an empty list only the main flag counts.
    /// </summary>
    protected bool IsBoolSet
    {
        get
        {
            bool isSet = ProgressManager.Instance.GetBool(BoolSwitchName);
            foreach(string s in AdditionalBoolSwitchNames)
            {
                isSet &= ProgressManager.Instance.GetBool(s);
            }

            return isSet;
        }
    }

    void Start()
    {
        if (GameController.Instance == null)
        {
            return;
        }
        OriginalPos = transform.localPosition;
        UpdateState(true);
    }

    void Update()
    {
        if (GameController.Instance == null)
        {
            return;
        }
        // Both ways this reads parse to IsOpen ^ IsBoolSet ^ IsOpenInitially, so it is true when
        // IsOpen differs from the target. Example: with IsOpenInitially true and the flags set,
        // the target is closed, so an open door takes this branch.
        if (IsOpen != IsBoolSet ^ IsOpenInitially)
        {
            bool playerPresent = false;
            // The check runs only while the door is open, so it can hold a door open but never
            // hold one shut.
            if (IsOpen && StayOpenCollider != null)
            {
                // Subtracting SlidingOffset undoes the shift an open sliding gate has applied, so
                // the box is tested where the closed door would stand. The box is unrotated and
                // has the size of StayOpenCollider.
                Collider2D[] overlaps = Physics2D.OverlapBoxAll(transform.position + StayOpenCollider.transform.localPosition - SlidingOffset, StayOpenCollider.size, 0f, StayOpenCheckMask);
                foreach (Collider2D c in overlaps)
                {
                    if (c.gameObject.GetComponent<PlayerController>() != null)
                    {
                        playerPresent = true;
                        break;
                    }
                }
            }
            // While a player overlaps the box, nothing changes and the test repeats next frame, so
            // the door closes only after the player has left.
            if (playerPresent == false)
            {
                UpdateState(false);
            }
        }
    }

    /// <summary>
    /// When instant is true, the door snaps to its state with no sound or tween. Start uses this
    /// for the initial state, and Update passes false for animated changes.
    /// </summary>
    private void UpdateState(bool instant)
    {
        IsOpen = IsBoolSet ^ IsOpenInitially;
        if (Collider != null)
        {
            // The blocking collider is active only while the door is closed.
            Collider.enabled = !IsOpen;
        }
        if (!instant && SFX != null)
        {
            SFXController.Instance.PlaySFX(SFX, 1f, 1f);
        }

        // Closed means particles play, the sliding gate returns to OriginalPos in 0.6 s, or the
        // rotating gate turns to 0 degrees in 0.5 s.
        if (!IsOpen)
        {
            if (DoorType == EDoorType.ParticleSystem)
            {
                Particles.Play();
            }
            else if (DoorType == EDoorType.SlidingGate)
            {
                if (instant)
                {
                    transform.localPosition = OriginalPos;
                }
                else
                {
                    PositionTween.StartTween(gameObject, transform.localPosition, OriginalPos, 0.6f, PositionTween.Type.Decelerated, 0f);
                }
            }
            else if(DoorType == EDoorType.RotatingGate)
            {
                if(instant)
                {
                    transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                }
                else
                {
                    // The tween always starts at 90 degrees, the open angle, and ends at 0.
                    RotationTween.StartTween(gameObject, 90f, 0f, 0.5f, RotationTween.Type.Decelerated);
                }
            }
        }

        else
        {
            // Open reverses each case: particles stop, the gate slides by SlidingOffset, or it
            // turns to 90 degrees.
            if (DoorType == EDoorType.ParticleSystem)
            {
                Particles.Stop();
            }
            else if (DoorType == EDoorType.SlidingGate)
            {
                if (instant)
                {
                    transform.localPosition = OriginalPos + SlidingOffset;
                }
                else
                {
                    PositionTween.StartTween(gameObject, transform.localPosition, OriginalPos + SlidingOffset, 0.6f, PositionTween.Type.Decelerated, 0f);
                }
            }
            else if (DoorType == EDoorType.RotatingGate)
            {
                if (instant)
                {
                    transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
                }
                else
                {
                    RotationTween.StartTween(gameObject, 0f, 90f, 0.5f, RotationTween.Type.Decelerated);
                }
            }
        }
    }
}
