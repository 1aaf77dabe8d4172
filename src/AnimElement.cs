/*
 * Spawns and times a visual effect. PlayAnimElement instantiates a prefab, mirrors its tweens,
 * projectile offsets and rotation for the requested flips, moves tween paths to the target, then
 * records the flips and target for sibling components. Update hides the element's sprites once
 * Duration elapses. It destroys the object only after every AnimElementParticle on it has played
 * and no direct child holds a ParticleSystem.
 */
using UnityEngine;

public class AnimElement : MonoBehaviour
{
	public float Duration = 0;

	protected float timer;
	protected bool deactivatedSprites;
	
	public float Direction
	{
		// Sign for mirroring x offsets: -1 when flipped horizontally, otherwise 1.
		get { return IsFlippedHorizontal ? -1 : 1; }
	}

	public bool IsFlippedHorizontal { get; protected set; }

	public bool IsFlippedVertical { get; protected set; }

	public Vector3 TargetPosition { get; protected set; }

	public Monster Caster { get; set; }

	public Monster Target { get; set; }

	public bool TimeExpired()
	{
		// Duration 0 expires on the first Update.
		return timer >= Duration;
	}

	public virtual void Update()
	{
		timer += Time.deltaTime;

		if (TimeExpired())
		{
			if (!deactivatedSprites)
			{
				// Only sprites on this object are hidden; renderers on children stay on.
				tk2dBaseSprite[] sprites = GetComponents<tk2dBaseSprite>();
				foreach (tk2dBaseSprite sprite in sprites)
				{
					sprite.GetComponent<Renderer>().enabled = false;
				}
				deactivatedSprites = true;
			}
			
			bool particleEffectPending = false;
			AnimElementParticle[] particleEffects = GetComponents<AnimElementParticle>();
			foreach (AnimElementParticle particleEffect in particleEffects)
			{
				if (!particleEffect.PlayedParticleEffect)
				{
					particleEffectPending = true;
					break;
				}
			}

			bool hasChildParticles = false;
			// Only direct children are checked; a child with a particle system keeps the element
			// alive until that child is gone.
			foreach (Transform child in transform)
			{
				if (child.GetComponent<ParticleSystem>() != null)
				{
					hasChildParticles = true;
				}
			}

			if (deactivatedSprites && !particleEffectPending && !hasChildParticles)
			{
				Destroy(gameObject);
			}
		}
	}

	public static AnimElement PlayAnimElement(GameObject animElementGO, Vector3 targetPos, bool flipHorizontal = false, bool flipVertical = false)
	{
		GameObject gObj = Utils.InstantiateInLevel(animElementGO);

		// The prefab must carry an AnimElement, because the property writes at the end use it
		// without a check.
		AnimElement anim = gObj.GetComponent<AnimElement>();

		// Adds the prefab's local z to the target so its depth offset is kept.
		targetPos += Vector3.forward * animElementGO.transform.localPosition.z;

		if (flipHorizontal)
		{ 
			gObj.transform.localScale = Utils.VectorChangeX(gObj.transform.localScale, -gObj.transform.localScale.x);
		}

		if (flipVertical)
		{
			gObj.transform.localScale = Utils.VectorChangeY(gObj.transform.localScale, -gObj.transform.localScale.y);
		}


		PositionTween posTween = gObj.GetComponent<PositionTween>();
		if (posTween != null)
		{
			// Tween positions are offsets from the target: start (1, 2, 0) with a horizontal flip
			// at target (5, 0, 0) becomes (4, 2, 0).
			AdjustPositionForTween(posTween.CurrentTween, targetPos, flipHorizontal, flipVertical);
			
			foreach (PositionTween.PositionTweenData tween in posTween.QueuedTweens)
			{
				AdjustPositionForTween(tween, targetPos, flipHorizontal, flipVertical);
			}

			// The object starts where its first tween starts, not at the target itself.
			gObj.transform.localPosition = posTween.CurrentTween.startPosition;

		}
		else
		{
			gObj.transform.position = targetPos;
		}

		AnimElementProjectile animProj = gObj.GetComponent<AnimElementProjectile>();
		if (animProj != null)
		{
			if (flipHorizontal)
			{
				animProj.CasterOffset = Utils.VectorChangeX(animProj.CasterOffset, -animProj.CasterOffset.x);
				animProj.TargetOffset = Utils.VectorChangeX(animProj.TargetOffset, -animProj.TargetOffset.x);
			}
			
			if (flipVertical)
			{
				animProj.CasterOffset = Utils.VectorChangeY(animProj.CasterOffset, -animProj.CasterOffset.y);
				animProj.TargetOffset = Utils.VectorChangeY(animProj.TargetOffset, -animProj.TargetOffset.y);
			}
		}

		ScaleTween[] scaleTweens = gObj.GetComponents<ScaleTween>();
		foreach (ScaleTween scaleTween in scaleTweens)
		{
			if (scaleTween != null)
			{
				AdjustScaleForTween(scaleTween.CurrentTween, flipHorizontal, flipVertical);
				
				foreach (ScaleTween.ScaleTweenData tween in scaleTween.QueuedTweens)
				{
					AdjustScaleForTween(tween, flipHorizontal, flipVertical);
				}
			}
		}
		
		RotationTween rotTween = gObj.GetComponent<RotationTween>();
		// A horizontal flip negates a static z rotation, so 30 degrees becomes -30.
		if (gObj.transform.localRotation.eulerAngles.z != 0 && flipHorizontal)
		{
			Quaternion currentRot = gObj.transform.localRotation;
			var euler = currentRot.eulerAngles;
			euler = new Vector3(euler.x, euler.y, -euler.z);
			currentRot.eulerAngles = euler;
			gObj.transform.localRotation = currentRot;
		}

		if (rotTween != null)
		{
			AdjustRotationForTween(rotTween.CurrentTween, flipHorizontal, flipVertical);
			
			foreach (RotationTween.RotationTweenData tween in rotTween.QueuedTweens)
			{
				AdjustRotationForTween(tween, flipHorizontal, flipVertical);
			}
		}

		anim.IsFlippedHorizontal = flipHorizontal;
		anim.IsFlippedVertical = flipVertical;
		anim.TargetPosition = targetPos;
		return anim;
	}

	protected static void AdjustPositionForTween(PositionTween.PositionTweenData tween, Vector3 targetPos, bool flipHorizontal, bool flipVertical)
	{
		if (flipHorizontal)
		{
			tween.startPosition = Utils.VectorChangeX(tween.startPosition, -tween.startPosition.x);
			tween.endPosition = Utils.VectorChangeX(tween.endPosition, -tween.endPosition.x);
		}
		
		if (flipVertical)
		{
			tween.startPosition = Utils.VectorChangeY(tween.startPosition, -tween.startPosition.y);
			tween.endPosition = Utils.VectorChangeY(tween.endPosition, -tween.endPosition.y);
		}
		
		tween.startPosition += targetPos;
		tween.endPosition += targetPos;
	}

	protected static void AdjustScaleForTween(ScaleTween.ScaleTweenData tween, bool flipHorizontal, bool flipVertical)
	{
		// Negates x, y or both at each end: a tween from (1, 1) to (2, 2) flipped horizontally
		// runs from (-1, 1) to (-2, 2).
		tween.startScale = new Vector3(tween.startScale.x * (flipHorizontal ? -1 : 1), tween.startScale.y * (flipVertical ? -1 : 1), tween.startScale.z);
		tween.endScale = new Vector3(tween.endScale.x * (flipHorizontal ? -1 : 1), tween.endScale.y * (flipVertical ? -1 : 1), tween.endScale.z);
	}

	protected static void AdjustRotationForTween(RotationTween.RotationTweenData tween, bool flipHorizontal, bool flipVertical)
	{
		// Both flips, or a vertical flip alone, leave rotation tweens unchanged.
		if (flipHorizontal && flipVertical)
		{
		}
		else if (flipHorizontal)
		{
			// Equal magnitudes swap the ends, so 30 to -30 becomes -30 to 30; otherwise each angle
			// is mirrored as 180 minus itself, so 10 to 60 becomes 170 to 120.
			if (Mathf.Abs(tween.startRotation) == Mathf.Abs(tween.endRotation)) //linear line
			{
				float rot = tween.endRotation;
				tween.endRotation = tween.startRotation;
				tween.startRotation = rot;
			}
			else
			{
				tween.startRotation = 180 - tween.startRotation;
				tween.endRotation = 180 - tween.endRotation;
			}
		}
	}
}
