/*
 * A lever that sets or toggles a progress flag, which BoolSwitchDoor reads. It plays a sound and a
 * pull animation chosen from the flag's value before the change.
 */
using UnityEngine;

public class BoolSwitchLever : Interactable
{
    public string BoolSwitchName;
    public bool IsOneWay;
    public AudioClip Lever;
    

    public override void Interact()
    {
        base.Interact();

        SFXController.Instance.PlaySFX(Lever, 1f, 1f);
        // A one-way lever always plays PullRight. A toggle lever plays PullRight when the flag is
        // about to turn on and PullLeft when it is about to turn off.
        if (IsOneWay || ProgressManager.Instance.GetBool(BoolSwitchName) == false)
        {
            GetComponent<tk2dSpriteAnimator>().Play("PullRight");
        }
        else
        {
            GetComponent<tk2dSpriteAnimator>().Play("PullLeft");
        }

        if (IsOneWay)
        {
            ProgressManager.Instance.SetBool(BoolSwitchName, true);
        }
        else
        {
            // Flips the stored flag, so false becomes true and true becomes false.
            ProgressManager.Instance.SetBool(BoolSwitchName, !ProgressManager.Instance.GetBool(BoolSwitchName));
        }
    }

    public override bool ConsumesInteraction()
    {
        return true;
    }
}
