using UnityEngine;

/// <summary>
/// Explore ability of a glowing monster: while it follows the player, or wanders as an enemy with
/// ApplyForEnemies, DarkRoomLightManager lights the tiles around it. Radii are in tiles, full
/// light inside FalloffRadius and fading to none at TotalRadius, so TotalRadius must be larger.
/// </summary>
public class LightAbility : ExploreAbility
{
	public bool ApplyForEnemies = true;

	/// <summary>
	/// Light only what is still dark, so it adds nothing under a lit torch.
	/// </summary>
	public bool OnlyApplyOnDarkAreas;

	public float TotalRadius = 6f;
	public float FalloffRadius = 2f;

	/// <summary>
	/// Multiplied with the room's light colour.
	/// </summary>
	public Color Color = Color.white;
}
