/*
 * Holds one serialized override: a type plus a single float that Apply writes into the matching
 * part of an AnimElement, such as a particle or projectile setting, a tween, the scale, the alpha
 * or child rotation. Most cases read their component without a null check, so the element must
 * carry it.
 */
using UnityEngine;

#pragma warning disable 0660
#pragma warning disable 0661

[System.Serializable]
public class AnimElementOverride
{
	public AnimElementOverrideType OverrideType;
	public float Parameter;
	
	public void Apply(AnimElement animElement)
	{
		switch (OverrideType)
		{
			case AnimElementOverrideType.ParticleDelay:
			{
				// Takes effect only if the particle has not played yet; AnimElementParticle plays
				// in Start when Delay is 0, and otherwise once its timer reaches Delay.
				animElement.GetComponent<AnimElementParticle>().Delay = Parameter;;
				break;
			}

			case AnimElementOverrideType.ParticleDuration:
			{
				// Read when the particle plays, so this must be applied before then; the element's
				// lifetime is set to match.
				animElement.GetComponent<AnimElementParticle>().DurationOverride = Parameter;;
				animElement.Duration = Parameter;
				break;
			}

			case AnimElementOverrideType.ProjectileDuration:
			{
				animElement.GetComponent<AnimElementProjectile>().MoveDuration = Parameter;
				animElement.Duration = Parameter;
				break;
			}
			
			case AnimElementOverrideType.ProjectileCurve:
			{
				animElement.GetComponent<AnimElementProjectile>().MoveCurve = Parameter;
				break;
			}

			case AnimElementOverrideType.ScaleX:
			{
				// Keeps the sign so a flip survives: an x scale of -2 with Parameter 3 becomes -3.
				animElement.transform.localScale = Utils.VectorChangeX(animElement.transform.localScale, Mathf.Sign(animElement.transform.localScale.x) * Parameter);
				break;
			}

			case AnimElementOverrideType.ScaleY:
			{
				animElement.transform.localScale = Utils.VectorChangeY(animElement.transform.localScale, Mathf.Sign(animElement.transform.localScale.y) * Parameter);
				break;
			}

			case AnimElementOverrideType.Alpha:
			{
				tk2dBaseSprite sprite = animElement.GetComponent<tk2dBaseSprite>();
				if (sprite != null)
				{
					Color color = animElement.GetComponent<tk2dBaseSprite>().color;
					// Multiplies rather than sets: alpha 0.8 with Parameter 0.5 becomes 0.4, for
					// the sprite and every tween color alike.
					color.a *= Parameter;
					sprite.color = color;
				}

				ColorTween tween = animElement.GetComponent<ColorTween>();
				if (tween != null)
				{
					tween.CurrentTween.endColor = Utils.ColorChangeAlpha(tween.CurrentTween.endColor, tween.CurrentTween.endColor.a * Parameter);
					tween.CurrentTween.startColor = Utils.ColorChangeAlpha(tween.CurrentTween.startColor, tween.CurrentTween.startColor.a * Parameter);

					foreach (ColorTween.ColorTweenData t in tween.QueuedTweens)
					{
						t.endColor = Utils.ColorChangeAlpha(t.endColor, t.endColor.a * Parameter);
						t.startColor = Utils.ColorChangeAlpha(t.startColor, t.startColor.a * Parameter);
					}
				}
				break;
			}

			case AnimElementOverrideType.PositionTweenDuration:
			{
				// Only the current tween changes, and the lifetime can only grow: element Duration
				// 1 stays 1 for Parameter 0.5 and becomes 2 for Parameter 2.
				animElement.GetComponent<PositionTween>().CurrentTween.duration = Parameter;
				animElement.Duration = Mathf.Max(animElement.Duration, Parameter);
				break;
			}

			case AnimElementOverrideType.ScaleTweenDuration:
			{
				animElement.GetComponent<ScaleTween>().CurrentTween.duration = Parameter;
				animElement.Duration = Mathf.Max(animElement.Duration, Parameter);
				break;
			}

			case AnimElementOverrideType.ColorTweenDuration:
			{
				animElement.GetComponent<ColorTween>().CurrentTween.duration = Parameter;
				animElement.Duration = Mathf.Max(animElement.Duration, Parameter);
				break;
			}

			case AnimElementOverrideType.ScaleTweenMultiplicatorY:
			{
				animElement.GetComponent<ScaleTween>().CurrentTween.startScale = Utils.VectorChangeY(animElement.GetComponent<ScaleTween>().CurrentTween.startScale, animElement.GetComponent<ScaleTween>().CurrentTween.startScale.y * Parameter);
				animElement.GetComponent<ScaleTween>().CurrentTween.endScale = Utils.VectorChangeY(animElement.GetComponent<ScaleTween>().CurrentTween.endScale, animElement.GetComponent<ScaleTween>().CurrentTween.endScale.y * Parameter);
				break;
			}

			case AnimElementOverrideType.PositionTweenJumpOffset:
			{
				animElement.GetComponent<PositionTween>().CurrentTween.jumpOffset = Parameter;
				break;
			}

			case AnimElementOverrideType.SubElementRotation:
			{
				foreach (Transform child in animElement.transform)
				{
					// Sets an absolute z rotation on every direct child, replacing whatever
					// rotation it had.
					child.transform.localRotation = Quaternion.Euler(0, 0, Parameter);
				}
				break;
			}
		}
	}
}
