/*
 * Makes a companion sprite trail a target object along the ground. Each frame, Update hides the
 * companion if the target is missing, inactive, or the trainer of the current combat encounter.
 * Otherwise it runs a two-state machine. While idle, the companion holds its stored position and
 * starts following once the target is far enough away. While following, its speed eases toward a
 * distance-scaled value and it steps along ground probes until it is close enough to go idle. The
 * movement logic works on the unrounded ground-level position in lastPosition, and SetPosition
 * derives the rendered, pixel-snapped transform from it.
 */
using UnityEngine;

public class NPCFollower : MonoBehaviour
{
	public enum FollowerState
	{
		Idle,
		Following
	}

	public GameObject Monster;

	/// <summary>
	/// Measured between the stored position and the target's position: below Min, following stops;
	/// above Max, idling ends at once.
	/// </summary>
	public FloatRange TargetDistanceRange = new FloatRange(32f, 80f);

	/// <summary>
	/// Speeds mapped linearly from TargetDistanceRange; Max also caps vertical snapping per second
	/// in ProgressGroundMovement.
	/// </summary>
	public FloatRange SpeedDistanceScaling = new FloatRange(100f, 170f);

	public float Acceleration = 750f;

	protected Vector3 lastPosition;

	protected float currentSpeed;

	protected float targetSpeed;

	/// <summary>
	/// Time that drives the flying wave in GetFlyingOffset; reset by Clear and on hiding.
	/// </summary>
	protected float dTimeAcc;

	/// <summary>
	/// Time spent idle while the target is more than 30 units beyond TargetDistanceRange.Min.
	/// </summary>
	protected float notFollowingTime;

	protected bool isVisible;

	protected MonsterVisuals visuals;

	protected FamiliarNPC FamiliarNPC;

	public FollowerState State { get; protected set; }

	public GameObject FollowingTarget { get; set; }

	public int Direction { get; protected set; }

	public tk2dBaseSprite Sprite { get; protected set; }

	public tk2dSpriteAnimator Animator { get; protected set; }

	private void Awake()
	{
		visuals = GetComponent<MonsterVisuals>();
		Sprite = GetComponent<tk2dBaseSprite>();
		Animator = GetComponent<tk2dSpriteAnimator>();
		FamiliarNPC = GetComponent<FamiliarNPC>();
	}

	private void Update()
	{
		if (FollowingTarget == null || !FollowingTarget.activeSelf)
		{
			base.gameObject.SetActive(false);
			return;
		}
		if (GameStateManager.Instance.IsCombat() && CombatController.Instance.CurrentEncounter.Trainer == FollowingTarget.GetComponent<NPC>())
		{
			base.gameObject.SetActive(false);
			return;
		}
		dTimeAcc += Time.deltaTime;
		// Measured to the target's transform position, not to its feet.
		float targetDistance = Vector3.Distance(lastPosition, FollowingTarget.transform.position);
		if (State == FollowerState.Following)
		{
			// Linear map from distance to speed, clamped at zero only. With the defaults, distance
			// 56 gives 100 + 70 * 24 / 48 = 135, and distance 20 gives 82.5.
			targetSpeed = Mathf.Max(0f, SpeedDistanceScaling.Min + (SpeedDistanceScaling.Max - SpeedDistanceScaling.Min) * (targetDistance - TargetDistanceRange.Min) / (TargetDistanceRange.Max - TargetDistanceRange.Min));
			// Moves currentSpeed toward targetSpeed by at most Acceleration * deltaTime, so it
			// never overshoots; from 0 toward 135 at deltaTime 0.02 it gains 15 per frame.
			currentSpeed += Mathf.Sign(targetSpeed - currentSpeed) * Mathf.Min(Mathf.Abs(targetSpeed - currentSpeed), Acceleration * Time.deltaTime);
			ProgressGroundMovement();
			if (targetDistance < TargetDistanceRange.Min)
			{
				State = FollowerState.Idle;
				PlayAnimation("idle");
			}
		}
		else if (GetComponent<PositionTween>() != null && GetComponent<PositionTween>().isActiveAndEnabled)
		{
			// While a position tween moves the transform, only x is copied back, so idling resumes
			// from the tweened horizontal spot.
			lastPosition.x = base.transform.localPosition.x;
		}
		else
		{
			// Reapplied every idle frame, which also refreshes the flying wave.
			SetPosition(lastPosition);
			if (targetDistance > TargetDistanceRange.Min + 30f)
			{
				notFollowingTime += Time.deltaTime;
			}
			else
			{
				notFollowingTime = 0f;
			}
			// Either the target left the band outright, or it stayed 30 units past Min for over
			// 0.5 s; speed then restarts from zero.
			if (targetDistance > TargetDistanceRange.Max || notFollowingTime > 0.5f)
			{
				StartFollowing();
				currentSpeed = 0f;
				notFollowingTime = 0f;
			}
		}
	}

	public void SetVisible(bool isVisible, bool fadeout = false)
	{
		// During a fade-out isVisible stays true until FinishFadeout runs, so calls with true in
		// that window return here.
		if (this.isVisible == isVisible)
		{
			return;
		}
		if (isVisible)
		{
			Clear();
			// The target's feet: its position lowered by half its untrimmed sprite height, rounded
			// to whole units.
			Vector3 targetFeet = FollowingTarget.transform.position + Vector3.down * Mathf.RoundToInt(FollowingTarget.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y / 2f);
			// Spawns 32 units behind the target, using the sign of its x scale as its facing.
			Vector3 spawnPosition = targetFeet + Vector3.left * FollowingTarget.transform.localScale.x * 32f;
			RaycastHit2D groundHit = Utils.CheckForGround(spawnPosition);
			// Ground is used only if it lies within 10 units vertically of the feet; otherwise the
			// companion appears at the feet.
			if ((bool)groundHit && Mathf.Abs(groundHit.point.y - targetFeet.y) < 10f)
			{
				SetPosition(new Vector3(groundHit.point.x, groundHit.point.y, spawnPosition.z));
			}
			else
			{
				SetPosition(targetFeet);
			}
			SetDirection(Mathf.Sign(targetFeet.x - base.transform.position.x));
			PlayAnimation("idle");
			ColorTween.StartTween(base.gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.2f);
			if (visuals != null)
			{
				foreach (ParticleSystem particleSystem in visuals.ParticleEffects)
				{
					particleSystem.Play();
				}
			}
			this.isVisible = true;
			return;
		}
		if (fadeout)
		{
			ColorTween.StartTween(base.gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.2f);
			Timer.StartTimer(base.gameObject, 0.2f, FinishFadeout);
		}
		else
		{
			ColorTween.EndTween(base.gameObject);
			Sprite.color = GameDefines.GrayZeroA;
			this.isVisible = false;
		}
		if (visuals != null)
		{
			foreach (ParticleSystem particleSystem in visuals.ParticleEffects)
			{
				particleSystem.Stop();
				// A fade-out lets live particles die out, while an instant hide also clears them.
				if (!fadeout)
				{
					particleSystem.Clear();
				}
			}
		}
		dTimeAcc = 0f;
	}

	private void FinishFadeout()
	{
		isVisible = false;
	}

	/// <summary>
	/// Resets to idle with zero speed, facing right; the position is left as is.
	/// </summary>
	public void Clear(bool clearForcePosition = false)
	{
		dTimeAcc = 0f;
		notFollowingTime = 0f;
		State = FollowerState.Idle;
		currentSpeed = 0f;
		SetDirection(1f);
	}

	private void StartFollowing()
	{
		State = FollowerState.Following;
		PlayAnimation("startWalk");
	}

	private void ProgressGroundMovement()
	{
		Vector3 targetFeet = FollowingTarget.transform.position + Vector3.down * Mathf.RoundToInt(FollowingTarget.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y / 2f);
		float targetDirection = Mathf.Sign(targetFeet.x - base.transform.position.x);
		float step = currentSpeed * Time.deltaTime;
		Vector3 nextPosition = lastPosition + Vector3.right * step * targetDirection;
		// The probes sit half the target's sprite width to each side of the next position.
		RaycastHit2D rightGroundHit = Utils.CheckForGround(nextPosition + Vector3.right * FollowingTarget.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.x / 2f);
		RaycastHit2D leftGroundHit = Utils.CheckForGround(nextPosition - Vector3.right * FollowingTarget.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.x / 2f);
		float y = nextPosition.y;
		// If both probes hit, the higher ground wins; if one hits, that one is used; if none hit,
		// y is unchanged.
		y = ((!rightGroundHit || !leftGroundHit) ? ((!rightGroundHit) ? ((!leftGroundHit) ? nextPosition.y : leftGroundHit.point.y) : rightGroundHit.point.y) : Mathf.Max(rightGroundHit.point.y, leftGroundHit.point.y));
		float heightDifference = y - nextPosition.y;
		// The vertical correction per frame is capped, e.g. 170 * 0.02 = 3.4 units.
		nextPosition.y += Mathf.Sign(heightDifference) * Mathf.Min(Mathf.Abs(heightDifference), SpeedDistanceScaling.Max * Time.deltaTime);
		// At zero speed x does not change, and Mathf.Sign(0) is 1, so the companion faces right.
		float moveDirection = Mathf.Sign(nextPosition.x - lastPosition.x);
		SetDirection(moveDirection);
		SetPosition(nextPosition);
	}

	public void SetPosition(Vector3 position, float jumpOffset = 0f)
	{
		// Keeps the unrounded value so sub-pixel steps accumulate across frames.
		lastPosition = position;
		position.x = Mathf.RoundToInt(position.x);
		// Lifts the ground-level point by the flying offset and half the sprite height, then snaps
		// it to whole units.
		position.y = Mathf.RoundToInt(position.y + GetFlyingOffset() + Sprite.GetUntrimmedBounds().size.y / 2f + jumpOffset);
		position.z = FollowingTarget.transform.localPosition.z + 0.05f;
		base.transform.position = position;
	}

	public Monster GetMonster()
	{
		// A FamiliarNPC's monster takes precedence over the Monster object.
		Monster monster = ((Monster != null) ? Monster.GetComponent<Monster>() : null);
		if (FamiliarNPC != null)
		{
			monster = FamiliarNPC.Monster;
		}
		return monster;
	}

	public int GetFlyingOffset()
	{
		Monster monster = GetMonster();
		if (monster.FlyingOffset > 0f)
		{
			// The wave adds 0 to 14 units with a period of π seconds; FlyingOffset 10 gives 10 to
			// 24.
			float waveOffset = ((!monster.FlyingWaveMovement) ? 0f : (Mathf.Sin(dTimeAcc * 2f) * 7f + 7f));
			return Mathf.RoundToInt(monster.FlyingOffset + waveOffset);
		}
		return 0;
	}

	public void SetDirection(float direction)
	{
		// Zero leaves the facing unchanged; the value also mirrors the sprite through its x scale.
		if (direction != 0f)
		{
			Direction = (int)direction;
			base.transform.localScale = new Vector3(direction, 1f, 1f);
		}
	}

	public void PlayAnimation(string animationName)
	{
		// Missing clips fall back: attackFast to attack, and startWalk to walk to idle; any other
		// missing name plays nothing.
		if (Animator.GetClipByName(animationName) != null)
		{
			Animator.Play(animationName);
			return;
		}
		if (animationName == "attackFast")
		{
			PlayAnimation("attack");
			return;
		}
		if (animationName == "startWalk")
		{
			PlayAnimation("walk");
			return;
		}
		if (animationName == "walk")
		{
			PlayAnimation("idle");
		}
	}
}
