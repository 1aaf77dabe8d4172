using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The watering plants puzzle that needs at least one orb to be activated and than all later cooldown till it is activated again.
/// </summary>
public class WateringPlantsPuzzle : MonoBehaviour
{

    #region inspector

    /// <summary>
    /// The cooldown time between ticking sounds
    /// </summary>
    public float TickInterval = 2f;

    /// <summary>
    /// How long someone can pretends to make the puzzle, before is is automatically deactivated
    /// </summary>
    public float Duration;

    /// <summary>
    /// How long it takes till the orbs activate themselves again after being deactivated after the puzzle is terminated    
    /// </summary>
    public float DeactivateOrbsDuration = 2f;

    /// <summary>
    /// Activated Orbs, that are Held by this Puzzle
    /// </summary>
    public List<Orb> Orbs;

    /// <summary>
    /// The sound that occurs (only/at least once for every Tick Interval, or when all Orbs are activated)
    /// </summary>
    public AudioClip TickSound;

    #endregion

    #region Protected members

    protected bool isActivated;

    private float timer;
    private int tickCounter;

    #endregion

    #region Monobehaviour implementation
    private void Update()
    {
        // Any orb flag set starts a new round with the timer and tick count reset.
        if (!isActivated && IsAnyBoolSet())
        {
            isActivated = true;
            timer = 0;
            tickCounter = 0;
        }

        if (isActivated)
        {
            timer += Time.deltaTime;

            // Completing all orbs just ends the round and leaves the flags set.
            if (AreAllBoolSet())
            {
                isActivated = false;
            }
            else if (timer > Duration)
            {
                Deactivate();
            }
            else if (timer > tickCounter * TickInterval)
            {
                SFXController.Instance.PlaySFX(TickSound, 1, 1);
                tickCounter++;
            }
        }

    }
    #endregion

    /// <summary>
    /// Clears every orb flag and locks the orbs for DeactivateOrbsDuration before they can be used
    /// again.
    /// </summary>
    public void Deactivate()
    {
        foreach (var o in Orbs)
        {
            ProgressManager.Instance.SetBool(o.BoolActivatedOnInteraction, false);
            o.SetDisabled(true);
        }
        isActivated = false;
        Timer.StartTimer(gameObject, DeactivateOrbsDuration, ActivateOrbs);
    }

    private void ActivateOrbs()
    {
        foreach (var o in Orbs)
            o.SetDisabled(false);
    }

    private bool IsAnyBoolSet()
    {
        foreach (var o in Orbs)
        {
            if (ProgressManager.Instance.GetBool(o.BoolActivatedOnInteraction))
            {
                return true;
            }
        }

        return false;
    }

    private bool AreAllBoolSet()
    {
        foreach (var o in Orbs)
        {
            // An orb counts as done if either its flag is set or it reports itself activated.
            if (!ProgressManager.Instance.GetBool(o.BoolActivatedOnInteraction) && !o.IsActivated)
            {
                return false;
            }
            }

        return true;
    }

}
