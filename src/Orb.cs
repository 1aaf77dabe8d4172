using UnityEngine;

/// <summary>
/// An orb of the watering plants puzzle. It is lit by the follower's attack ability, which sets
/// BoolActivatedOnInteraction; the puzzle clears the bool and disables the orb for a while when
/// time runs out.
/// </summary>
public class Orb : Interactable
{
	public string BoolActivatedOnInteraction;
	public tk2dBaseSprite Sprite;
	public Color ActivatedColor = Color.white;
	public Color DeactivatedColor = Color.gray;
	public Color DisabledColor = new Color(0.25f, 0.25f, 0.25f, 1f);
	public AudioClip ActivateSFX;

	public bool IsActivated { get; protected set; }

	public bool IsDisabled { get; protected set; }

	public override bool CanInteract()
	{
		return false;
	}

	protected override void Start()
	{
		base.Start();

		if (GameController.Instance == null)
			return;

		IsActivated = ProgressManager.Instance.GetBool(BoolActivatedOnInteraction);
		UpdateColor(true);
	}

	protected override void Update()
	{
		base.Update();

		if (GameController.Instance == null || string.IsNullOrEmpty(BoolActivatedOnInteraction))
			return;

		// Follows the bool when something else changes it.
		bool isSet = ProgressManager.Instance.GetBool(BoolActivatedOnInteraction);
		if (isSet != IsActivated && !IsDisabled)
		{
			IsActivated = isSet;
			UpdateColor(false);
		}
	}

	public override void TriggeredByAttack(AttackAbility attack)
	{
		if (IsDisabled || IsActivated)
			return;

		IsActivated = true;
		if (!string.IsNullOrEmpty(BoolActivatedOnInteraction))
		{
			ProgressManager.Instance.SetBool(BoolActivatedOnInteraction, true);
		}
		if (ActivateSFX != null)
		{
			SFXController.Instance.PlaySFX(ActivateSFX);
		}
		UpdateColor(false);
	}

	/// <summary>
	/// A disabled orb goes out and cannot be lit until it is enabled again.
	/// </summary>
	public void SetDisabled(bool disabled)
	{
		IsDisabled = disabled;
		if (disabled)
		{
			IsActivated = false;
		}
		UpdateColor(false);
	}

	protected void UpdateColor(bool instant)
	{
		if (Sprite == null)
			return;

		Color color = IsDisabled ? DisabledColor : (IsActivated ? ActivatedColor : DeactivatedColor);
		if (instant)
		{
			Sprite.color = color;
		}
		else
		{
			ColorTween.StartTween(Sprite.gameObject, Sprite.color, color, 0.3f, ColorTween.Type.Linear);
		}
	}
}
