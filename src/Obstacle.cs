using UnityEngine;

/// <summary>
/// A blocking object that is there only under its AppearBool and DisappearBool. A player arriving
/// from another map is placed before Start has applied them, so the arrival asks ValidateObstacle.
/// </summary>
public class Obstacle : Interactable
{
	public override bool CanInteract()
	{
		return false;
	}

	/// <summary>
	/// Applies the flags now. False means the obstacle is gone, and its colliders with it.
	/// </summary>
	public virtual bool ValidateObstacle()
	{
		CheckVisibility();
		return gameObject.activeInHierarchy;
	}
}
