using UnityEngine;

/// <summary>
/// Flies the anim element from its caster to its target position over MoveDuration, with an arc
/// of MoveCurve at the halfway point. The offsets are mirrored with the element.
/// </summary>
public class AnimElementProjectile : MonoBehaviour
{
	public Vector3 CasterOffset;
	public Vector3 TargetOffset;
	public float MoveDuration = 0.5f;
	public float MoveCurve;

	protected Vector3 startPosition;
	protected Vector3 endPosition;
	protected float timer;

	void Start()
	{
		AnimElement animElement = GetComponent<AnimElement>();
		// Without a caster the flight starts from the target position.
		Vector3 casterPosition = animElement.Caster != null ? animElement.Caster.transform.position : animElement.TargetPosition;
		startPosition = casterPosition + CasterOffset;
		endPosition = animElement.TargetPosition + TargetOffset;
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
		Vector3 position = Vector3.Lerp(startPosition, endPosition, progress);
		position.y += MoveCurve * (1 - Mathf.Pow(progress * 2 - 1, 2));
		transform.position = position;
	}
}
