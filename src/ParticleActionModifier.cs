using UnityEngine;

/// <summary>
/// Places its particle effect itself: it starts at the Initiator and moves to Target over
/// MoveDuration. Both are set right after the effect is instantiated.
/// </summary>
public class ParticleActionModifier : MonoBehaviour
{
	public float MoveDuration = 0.5f;

	public Vector3 Target { get; set; }

	public Monster Initiator { get; set; }

	protected Vector3 startPosition;
	protected float timer;

	void Start()
	{
		// Without an initiator the effect stays at the target.
		startPosition = Initiator != null ? Initiator.transform.position : Target;
		UpdatePosition();
	}

	void Update()
	{
		timer += Time.deltaTime;
		UpdatePosition();
	}

	protected void UpdatePosition()
	{
		float progress = MoveDuration > 0 ? Mathf.Clamp01(timer / MoveDuration) : 1f;
		transform.position = Vector3.Lerp(startPosition, Target, progress);
	}
}
