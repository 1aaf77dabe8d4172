/*
 * Lets the player step a stored integer progress value up or down by one through a three-option
 * popup, keeping it between MinValue and MaxValue inclusive. Each accepted step plays a lever
 * animation and sound, then a chains sound 0.1 seconds later through a timer; a step past either
 * bound only shows a message.
 */
using UnityEngine;

/// <summary>
/// The switch that can control the tiermollemechanism for example.
/// </summary>
public class UpDownSwitch : Interactable
{
    public string VariableName;
    public int MinValue;
    public int MaxValue = 4;

    public AudioClip Lever;
    public AudioClip Chains;

    public override void Interact()
    {
        MultiChoicePopup.Instance.Open(true, OptionSelected, Utils.LOCA("Move Platform",ELoca.UI), new string[] { Utils.LOCA("Up", ELoca.UI), Utils.LOCA("Down", ELoca.UI), Utils.LOCA("Cancel", ELoca.UI) });
    }

    public override bool ConsumesInteraction()
    {
        return true;
    }

    /// <summary>
    /// An option was selected
    /// </summary>
    protected void OptionSelected(int index)
    {
        // Index 0 is Up and 1 is Down; Cancel (index 2) matches neither branch and changes
        // nothing. For example, with MaxValue 4 and a stored 4, Up is refused.
        int value = ProgressManager.Instance.GetInt(VariableName);

        if (index == 0)
        {
            if (value < MaxValue)
            {
                ProgressManager.Instance.SetInt(VariableName, value + 1);
                GetComponent<tk2dSpriteAnimator>().Play("PullLeft");

                SFXController.Instance.PlaySFX(Lever, 1, 1);
                Timer.StartTimer(gameObject, 0.1f, LeverSFX);
            }
            else
            {
                PopupController.Instance.ShowMessage("Move Platform", "Nothing happened", null);
            }
        }
        else if (index == 1)
        {
            if (value > MinValue)
            {
                ProgressManager.Instance.SetInt(VariableName, value - 1);
                GetComponent<tk2dSpriteAnimator>().Play("PullRight");

                SFXController.Instance.PlaySFX(Lever, 1, 1);
                Timer.StartTimer(gameObject, 0.1f, LeverSFX);
            }
            else
            {
                PopupController.Instance.ShowMessage("Move Platform", "Nothing happened", null);
            }
        }
    }

    protected void LeverSFX()
    {
        SFXController.Instance.PlaySFX(Chains, 1, 1);
    }
}
