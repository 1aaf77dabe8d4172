/*
 * Open animation that only unfolds each element from a 1.25-wide, zero-height scale to full size,
 * with no slide.
 */
using UnityEngine;

public class UIOpeningAnimMainMenu : UIOpeningAnim {

    public override void AnimateElement(GameObject element, float delay)
    {
        Vector2 scaleSquashed = new Vector2(1.25f, 0);
        element.transform.localScale = scaleSquashed;
        ScaleTween.StartTween(element, scaleSquashed, Vector2.one, 0.1f, ScaleTween.Type.Linear, delay);
    }
}
