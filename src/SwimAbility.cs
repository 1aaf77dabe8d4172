using UnityEngine;

/// <summary>
/// Explore ability of a water monster: deep in water the keeper holds on to it and swims
/// (PlayerPhysics.IsSwimming) until leaving the water. A jump kicks off and cancels it.
/// </summary>
public class SwimAbility : ExploreAbility
{
	public override void StartAction()
	{
		base.StartAction();
		PlayerController.Instance.Physics.IsSwimming = true;
		PlayerController.Instance.Physics.VerticalSwimVelocity = 0f;
	}

	public override bool IsFinished()
	{
		return PlayerController.Instance.CurrentWater == null;
	}

	public override void FinishAction()
	{
		PlayerController.Instance.Physics.IsSwimming = false;
	}

	public override void RemoveRemainings()
	{
		PlayerController.Instance.Physics.IsSwimming = false;
	}
}
