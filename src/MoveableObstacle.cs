/*
 * Slides an obstacle when an attack hits it, in the attack's direction, by MoveDistance or less if
 * a collider blocks the way. Attacks are ignored during the 0.5 s move.
 */
using UnityEngine;

public class MoveableObstacle : Interactable
{
	public AudioClip MoveSFX;

	private bool isMoving;

	public float MoveDistance = 32f;

	public float BlockWidth = 32f;

	public bool IsBeingDestroyed { get; protected set; }

	public override bool CanInteract()
	{
		return false;
	}

	public override void TriggeredByAttack(AttackAbility attack)
	{
		if (!isMoving)
		{
			float direction = attack.AnimElementInstance.Direction;
			float distance = MoveDistance;
			// The ray starts at the leading edge, 8 units below the centre and backed off 1 unit;
			// with MoveDistance 32 and a wall 20 units from the edge, the block moves 20.
			Vector3 from = base.transform.position + new Vector3(BlockWidth * 0.5f * direction, -8f, 0f);
			RaycastHit2D raycastHit2D = Physics2D.Raycast(@from + Vector3.right * (0f - direction), Vector2.right * direction, distance, PlayerController.Instance.Physics.CollisionMask);
			if (raycastHit2D.collider != null)
			{
				distance = Vector2.Distance(@from, raycastHit2D.point);
			}
			PositionTween.StartTween(base.gameObject, base.transform.localPosition, base.transform.localPosition + Vector3.right * distance * direction, 0.5f, PositionTween.Type.Decelerated);
			Timer.StartTimer(base.gameObject, 0.5f, FinishMovement);
			isMoving = true;
		}
	}

	private void FinishMovement()
	{
		isMoving = false;
	}
}
