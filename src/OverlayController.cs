/*
 * A full-screen color overlay reached through UIController and animated with ColorTween. Fade-out
 * raises alpha from zero to the given color, and fade-in lowers it back to zero with 0.1 as the
 * last tween argument. Flash either pulses once over the whole duration or, when stayDuration is
 * positive, splits into a rising tween and a queued falling tween.
 */
using UnityEngine;
using System;

public class OverlayController : MonoBehaviour {

    public static OverlayController Instance
    {
        get { return UIController.Instance.Overlay; }
    }
	
	// Update is called once per frame
	void Update () {
        
	}

    public void StartFadeOut(Color color, float duration)
    {
        this.gameObject.SetActive(true);
        ColorTween.StartTween(gameObject, new Color(color.r, color.g, color.b, 0), color, duration, ColorTween.Type.Linear, 0.0f);
    }

    public void StartFadeIn(Color color, float duration)
    {
        this.gameObject.SetActive(true);
        ColorTween.StartTween(gameObject, color, new Color(color.r, color.g, color.b, 0), duration, ColorTween.Type.Linear, 0.1f);
    }

    public void StartFlash(Color color, float duration, float stayDuration = 0)
    {
        this.gameObject.SetActive(true);
        if (stayDuration > 0)
        {
            // Each half takes duration / 2. Example: duration 1 gives a 0.5 rise and a 0.5 fall,
            // with stayDuration passed to the queued fall.
            ColorTween.StartTween(gameObject, new Color(color.r, color.g, color.b, 0), color, duration / 2, ColorTween.Type.Linear, 0f);
            ColorTween.QueueTween(gameObject, color, new Color(color.r, color.g, color.b, 0), duration / 2, ColorTween.Type.Linear, stayDuration);
        }
        else
        {
            ColorTween.StartTween(gameObject, new Color(color.r, color.g, color.b, 0), color, duration, ColorTween.Type.PulseOnce, 0.0f);
        }
    }
}
