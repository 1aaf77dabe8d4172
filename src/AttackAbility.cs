using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Explore ability that strikes in front of the follower: it plays an anim element there and
/// triggers every Interactable in the hit box, which lights torches and pushes blocks.
/// </summary>
public class AttackAbility : ExploreAbility
{
	public GameObject AnimElementPrefab;
	public AudioClip SFX;

	/// <summary>
	/// Centre of the hit box from the follower's centre; x points the way the follower faces.
	/// </summary>
	public Vector2 HitOffset = new Vector2(16f, 0f);
	public Vector2 HitSize = new Vector2(32f, 32f);

	/// <summary>
	/// The effect of the last strike; its Direction is the direction of the strike.
	/// </summary>
	public AnimElement AnimElementInstance { get; protected set; }

	public override void StartAction()
	{
		base.StartAction();

		PlayerFollower follower = PlayerController.Instance.Follower;
		follower.PlayAnimation("attackFast");

		Vector3 hitPosition = follower.transform.position + new Vector3(HitOffset.x * follower.Direction, HitOffset.y, 0f);
		AnimElementInstance = AnimElement.PlayAnimElement(AnimElementPrefab, hitPosition, follower.Direction < 0, false);
		AnimElementInstance.Caster = follower.Monster;

		if (SFX != null)
		{
			GameController.Instance.SFX.PlaySFX(SFX);
		}

		// Blocks sit on the collision layers and torches on the interact layers, so both are
		// searched; an object hit by several colliders is triggered once.
		int mask = (int)PlayerController.Instance.InteractMask | (int)PlayerController.Instance.Physics.CollisionMask;
		List<Interactable> triggered = new List<Interactable>();
		foreach (Collider2D collider in Physics2D.OverlapBoxAll((Vector2)hitPosition, HitSize, 0f, mask))
		{
			Interactable interactable = collider.GetComponent<Interactable>();
			if (interactable != null && !triggered.Contains(interactable))
			{
				triggered.Add(interactable);
				interactable.TriggeredByAttack(this);
			}
		}
	}
}
