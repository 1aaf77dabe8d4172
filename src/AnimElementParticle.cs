/*
 * Spawns a particle prefab once, either immediately when Delay is 0 or when the timer reaches
 * Delay. The effect is placed in one of three ways: as a ParticleActionModifier fed with target
 * and caster, as a child of the element, or at the element's target with the element's flips
 * applied. AnimElement waits for PlayedParticleEffect before destroying itself.
 */
using UnityEngine;

public class AnimElementParticle : MonoBehaviour
{
	public GameObject ParticleEffect;
	public Vector3 Offset;
	public Vector3 Rotation;
	public bool FlipHorizontal;
	public bool FlipVertical;
	public bool SpawnLocal = true;
	public float Delay;
	/// <summary>
	/// -1 keeps the prefab's duration; any other value replaces it.
	/// </summary>
	public float DurationOverride = -1;

	public bool PlayedParticleEffect { get; protected set; }

	protected float timer;
	protected GameObject particleGO;

	protected virtual void Start()
	{
		if (ParticleEffect.GetComponentInChildren<ParticleSystem>() == null)
		{
			Debug.Log("No particle system! " + ParticleEffect.name + " - " + ParticleEffect.name);
		}
		
		if (Delay == 0)
		{
			PlayParticleEffect();
		}
	}
	
	protected virtual void Update()
	{
		timer += Time.deltaTime;

		if (Delay != 0 && !PlayedParticleEffect && timer >= Delay)
		{
			PlayParticleEffect();
		}
	}

	protected virtual void PlayParticleEffect()
	{
		particleGO = Instantiate(ParticleEffect);
		particleGO.transform.Rotate(Rotation);
		
		// Set before any early return, so AnimElement never waits on an effect that was discarded.
		PlayedParticleEffect = true;

		ParticleActionModifier modParticle = particleGO.GetComponent<ParticleActionModifier>();

		if (modParticle != null)
		{
			modParticle.Target = GetComponent<AnimElement>().TargetPosition;
			modParticle.Initiator = GetComponent<AnimElement>().Caster;
		}
		else if (SpawnLocal)
		{
			// If the ParticleSystem sits on this object itself, it counts as a direct child
			// particle system in AnimElement's lifetime check.
			particleGO.transform.SetParent(transform, false);
			particleGO.transform.localPosition = Offset;
			particleGO.transform.localScale = new Vector3(FlipHorizontal ? -1 : 1, FlipVertical ? -1 : 1, 1);
		}
		else
		{
			float directionY = GetComponent<AnimElement>().IsFlippedVertical ? -1 : 1;
			float directionX = GetComponent<AnimElement>().IsFlippedHorizontal ? -1 : 1;
			// Offset and scale follow the element's flips: Offset (1, 0, 0) with the element
			// flipped horizontally lands at target minus 1 on x, and FlipHorizontal turns the x
			// scale back to 1.
			particleGO.transform.position = GetComponent<AnimElement>().TargetPosition + new Vector3(Offset.x * directionX, Offset.y * directionY, Offset.z);
			particleGO.transform.localScale = new Vector3(directionX * (FlipHorizontal ? -1 : 1), directionY * (FlipVertical ? -1 : 1), 1);
		}

		ParticleSystem particleSystem = particleGO.GetComponentInChildren<ParticleSystem>();

		// Without a particle system nothing would ever remove the spawned effect.
		if (particleSystem == null)
		{
			Destroy(particleGO);
			return;
		}

		if (DurationOverride != -1f)
		{
			ParticleSystem.MainModule main = particleSystem.main;
			// Unity only allows changing main.duration while the system is stopped, hence the stop
			// and replay.
			particleSystem.Stop();
			main.duration = DurationOverride;
			particleSystem.Play();
		}

		particleSystem.gameObject.AddComponent<ParticleAutoDestroyer>();

	}
}
