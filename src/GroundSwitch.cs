/*
 * Pressure plate. Each frame it checks a 12 × 4 box centred 4 units above itself for the player, a
 * summoned or moveable obstacle, or a player-owned monster with zero flying offset. When the
 * pressed state changes, it writes the state to BoolSwitchName, plays the switch sound and swaps
 * the animation.
 */
using UnityEngine;

public class GroundSwitch : Interactable {
	public string BoolSwitchName;
	public AudioClip SwitchSFX;
	public LayerMask LayerMask;
	
	private bool IsPressed;

	protected override void Update()
	{
		if (GameController.Instance == null) return;
		
		base.Update();

		var foundCollidingEntity = false;

		var col = GetComponent<BoxCollider2D>();
		var objects = Physics2D.OverlapBoxAll(transform.position + new Vector3(0, 4, 0), new Vector3(12, 4, 0), 0, LayerMask);
		foreach (var o in objects) {
			var monster = o.gameObject.GetComponent<Monster>();
			if (o.gameObject.GetComponent<PlayerController>() != null || o.gameObject.GetComponent<SummonedObstacle>() != null || o.gameObject.GetComponent<MoveableObstacle>()  != null
				|| (monster != null && monster.FlyingOffset == 0 && monster.BelongsToPlayer)) {
				foundCollidingEntity = true;
				break;
			}
		}

		// Acting only on a change means the flag, sound and animation update once per press or
		// release rather than every frame.
		if (IsPressed != foundCollidingEntity) {
			IsPressed = foundCollidingEntity;
			ProgressManager.Instance.SetBool(BoolSwitchName, IsPressed);
			SFXController.Instance.PlaySFX(SwitchSFX);

			if (IsPressed) {
				GetComponent<tk2dSpriteAnimator>().Play("pushed");
			} else {
				GetComponent<tk2dSpriteAnimator>().Play("idle");
			}
		}
	}
}
