/*
 * Hops around its starting local position. After a random delay it makes a burst of JumpCount
 * jumps, each JumpReach sideways with a JumpHeight arc, spaced JumpDuration plus JumpMinDelay
 * apart. It then rests for a new random delay and picks a new count.
 */
using UnityEngine;

public class JumpingMonster : MonoBehaviour {

	public IntRange JumpCount = new IntRange(1, 3);
	public FloatRange JumpRange = new FloatRange(-40, 40);
	public float JumpReach;
	public float JumpHeight = 16;
	public float JumpDuration = .5f;
	public float JumpMinDelay = .2f;
	public FloatRange JumpDelay = new FloatRange(1, 3);

	protected int RemainingJumps;
	protected Vector3 originPosition;
	protected int direction;
	protected tk2dSprite sprite;

	// Use this for initialization
	void Start () {
		Timer.StartTimer(gameObject, JumpDelay.Random(), StartJump);
		RemainingJumps = JumpCount.Random();
		originPosition = transform.localPosition;
		// Picks a random starting direction and flips the sprite to face left.
		direction = Random.Range(0, 1f) > 0.5f ? 1 : -1;
		sprite = GetComponent<tk2dSprite>();
		if (direction < 0) {
			sprite.FlipX = true;
		}
	}

	void StartJump()
	{
		// Decrementing before the check means a count of N gives N jumps, then a rest.
		RemainingJumps--;
		if (RemainingJumps >= 0) {
			Timer.StartTimer(gameObject, JumpDuration+JumpMinDelay, StartJump);
			float relativeX = transform.localPosition.x - originPosition.x;
			float x = Mathf.Abs(direction > 0 ? JumpRange.Max : JumpRange.Min);
			// The monster turns around when the next jump would leave JumpRange relative to its
			// origin. For example, with range −40 to 40 and reach 16, standing at 30 while facing
			// right gives 46 > 40, so it flips.
			if (Mathf.Abs(relativeX + JumpReach * direction) > x) {
				direction *= -1;
				sprite.FlipX = !sprite.FlipX;
			}
			var tween = PositionTween.StartTween(gameObject, transform.localPosition, transform.localPosition + Vector3.right * direction * JumpReach, JumpDuration, PositionTween.Type.Linear, 0);
			tween.JumpOffset = JumpHeight;
		} else {
			Timer.StartTimer(gameObject, JumpDelay.Random(), StartJump);	
			RemainingJumps = JumpCount.Random();
		}
	}

	// Update is called once per frame
	void Update () {
		
	}
}
