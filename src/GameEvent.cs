/*
 * One-shot event keyed by the progress flag EventName. On first contact the flag is set at once.
 * If the player is airborne and WaitTillPlayerLands is on, a cinematic starts and Update fires the
 * event on landing, otherwise it fires immediately. On Start, an already fired event hides its
 * participants unless DisappearBool is set and still false.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameEvent : Interactable {

	public string EventName;
	public List<GameObject> Participants;
	private bool waitForLanding;
	public bool WaitTillPlayerLands = true;

	public override bool CanInteract()
	{
		return false;
	}

	/// <summary>
	/// Replaces the base Start without calling it, so the base visibility check does not run for
	/// events.
	/// </summary>
	protected override void Start()
	{
		if (GameController.Instance == null) return;

		if (ProgressManager.Instance.GetBool(EventName)) {
			if (DisappearBool == null || DisappearBool == string.Empty || ProgressManager.Instance.GetBool(DisappearBool)) {
				// hide yourself if we already fired the event before
				foreach (var p in Participants) {
					if (p != null) p.SetActive(false);
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		if (waitForLanding) {
			if (PlayerController.Instance.Physics.PhysObject.Collisions.below) {
				GameStateManager.Instance.EndCinematic(this);
				waitForLanding = false;
				TriggerEvent();
			}
		}
	}

	public override void PlayerContact()
	{
		if (!ProgressManager.Instance.GetBool(EventName)) {
			// event wasn't fired yet
			ProgressManager.Instance.SetBool(EventName);

			if (PlayerController.Instance.Physics.PhysObject.Collisions.below || !WaitTillPlayerLands) {
				TriggerEvent();
			} else {
				waitForLanding = true;
				GameStateManager.Instance.StartCinematic(this);
			}
		}
	}

	private void TriggerEvent()
	{
		// Runs the base contact behaviour, which forwards to a ScriptOwner's Touch if one is
		// attached.
		base.PlayerContact();
		if (!GameStateManager.Instance.IsExploring()) {
			PlayerController.Instance.Animator.Play("idle");
		}
	}
}
