using UnityEngine;

/// <summary>
/// A monster's ability outside combat, on the object in Monster.ExploreAction. The player's
/// follower dashes next to the player, calls StartAction, then UpdateAction every frame until
/// IsFinished, and FinishAction at the end.
/// </summary>
public class ExploreAbility : MonoBehaviour
{
	public string Name;
	[TextArea(2, 5)]
	public string Description;

	public bool UsableInAir = true;
	public bool UsableInWater;
	public bool UsableOutsideWater = true;

	/// <summary>
	/// The follower ends the ability as soon as the player stands on ground.
	/// </summary>
	public bool EndActionOnGrounded;

	/// <summary>
	/// Where the follower dashes to, from the player's feet; x points the way the player faces.
	/// </summary>
	public Vector2 PlayerOffset = new Vector2(16f, 0f);

	public float Duration = 0.3f;

	protected float timer;

	public virtual bool CanBeUsed()
	{
		return true;
	}

	public virtual bool CanUseInAir()
	{
		return UsableInAir;
	}

	public virtual bool CanUseInWater()
	{
		return UsableInWater;
	}

	public virtual bool CanUseOutsideWater()
	{
		return UsableOutsideWater;
	}

	public virtual Vector3 GetPlayerOffset()
	{
		return new Vector3(PlayerOffset.x * PlayerController.Instance.Direction, PlayerOffset.y, 0f);
	}

	public virtual void StartAction()
	{
		timer = 0f;
	}

	public virtual void UpdateAction()
	{
		timer += Time.deltaTime;
	}

	public virtual bool IsFinished()
	{
		return timer >= Duration;
	}

	public virtual void FinishAction()
	{
	}

	/// <summary>
	/// Removes what the ability left in the map. Called on every cancel, also when it never ran.
	/// </summary>
	public virtual void RemoveRemainings()
	{
	}

	/// <summary>
	/// Interact pressed again while the ability runs.
	/// </summary>
	public virtual void PressInteract()
	{
	}

	public virtual string GetName()
	{
		return Utils.LocalizeString(Name);
	}

	public virtual string GetDescription()
	{
		return Utils.LocalizeString(Description);
	}
}
