/*
 * Stacks five frost animation copies on the single target, fading each in and shrinking all but
 * the first down from a larger scale. After DurationTillCollapse each copy plays a collapse clip,
 * fades and sinks.
 */
using UnityEngine;

public class ActionFrost : ActionAnimation
{
    public float DurationTillCollapse;

    protected override void PlayAnimations()
    {
        // GOs[i] must exist right after each PlayAnimation call. Copy i starts at scale 1 +
        // 0.75·i, so copy 4 shrinks from 4 to 1 in 0.3 s.
        for (int i = 0; i < 5; i++)
        {
            PlayAnimation((Monster)action.Target);
            ColorTween.StartTween(GOs[i], GameDefines.GrayZeroA, GameDefines.GrayAlpha(0.3f), 0.3f);
            if (i > 0)
            {
                ScaleTween.StartTween(GOs[i], Vector2.one * (i * 0.75f + 1), Vector2.one, 0.3f, ScaleTween.Type.Accelerated);
            }
        }
        Timer.StartTimer(gameObject, DurationTillCollapse, Collapse);
    }

    protected void Collapse()
    {
        foreach (GameObject go in GOs)
        {
            tk2dSpriteAnimator component = go.GetComponent<tk2dSpriteAnimator>();
            component.Play("collapse");
            // The fade waits 0.2 s and lasts 0.2 s, ending with the 0.4 s drop of 10 units.
            ColorTween.StartTween(go, GameDefines.GrayAlpha(0.3f), GameDefines.GrayZeroA, 0.2f, ColorTween.Type.Linear, 0.2f);
            PositionTween.StartTween(go, go.transform.position, go.transform.position + new Vector3(0f, -10f, 0f), 0.4f);
        }
    }
}
