/*
 * Every frame, the visible part of the camera's tile map and every light-affected object are reset
 * to black. Light is then added around enemies whose light ability applies to enemies, around lit
 * torches, and around the player's follower, and the map is rebuilt. Overlapping sources combine
 * per colour channel by taking the larger value, so light never adds up past the brightest source.
 * World positions become tile coordinates by dividing by 16. Work is limited to a window of tiles
 * around the camera.
 */
using UnityEngine;

public class DarkRoomLightManager : MonoBehaviour {

	public Color LightColor;
	public float TorchMaxDistance = 12;
	public float TorchMinDistance = 2;

	/// <summary>
	/// The window runs from 16 tiles left to 18 tiles right and from 10 below to 10 above the
	/// camera's tile, clamped to the map. For example, camera x 800 gives tile 50, so x runs from
	/// 34 to 68.
	/// </summary>
	protected int StartTileX { get { return Mathf.Max(0, (int) (CameraController.Instance.CurrentPos.x / 16f) - 16); } }
	protected int StartTileY { get { return Mathf.Max(0, (int) (CameraController.Instance.CurrentPos.y / 16f) - 10); } }
	protected int EndTileX { get { return Mathf.Min(CameraController.Instance.Map.width, (int) (CameraController.Instance.CurrentPos.x / 16f) + 18); } }
	protected int EndTileY { get { return Mathf.Min(CameraController.Instance.Map.height, (int) (CameraController.Instance.CurrentPos.y / 16f) + 10); } }

	// Update is called once per frame
	void Update () {
		if (GameController.Instance == null) return;

		tk2dTileMap map = CameraController.Instance.Map;
		map.ColorChannel.Clear(Color.black);
		for (int x = StartTileX; x <= EndTileX; x++) {
			for (int y = StartTileY; y <= EndTileY; y++) {
				map.ColorChannel.SetColor(x, y, Color.black);
			}
		}

		// Objects start each frame at black, so an object that no source reaches stays dark.
		foreach (LightAffectedObject laObj in GameController.Instance.LightAffectedObjects) {
			laObj.AffectedColor = Color.black;
			laObj.UpdateColor(Color.black);
		}

		foreach (Monster enemy in GameController.Instance.EnemiesSpawned) {
			LightAbility ability = enemy.ExploreAction.GetComponent<LightAbility>();
			if (ability != null && ability.ApplyForEnemies) {
				// Sources are applied in the order enemies, torches, then player. Because colours
				// combine by maximum, order only matters for sources that light only dark areas,
				// which read the colour earlier sources already wrote.
				LightenArea(enemy.transform.position, ability.TotalRadius, ability.FalloffRadius, 1, LightColor * ability.Color, ability.OnlyApplyOnDarkAreas);
			}
		}
		
		foreach (Torch torch in GameController.Instance.Torches) {
			if (torch.IsEnkindled) {
				// While a torch is kindling, its strength is 1 minus EnkindlingTime. For example,
				// 0.3 gives 0.7.
				LightenArea(torch.transform.position, TorchMaxDistance, TorchMinDistance, torch.EnkindlingTime > 0 ? 1-torch.EnkindlingTime : 1, LightColor, false);
			}
		}

		LightAbility playerAbility = PlayerController.Instance.Follower.Monster.ExploreAction.GetComponent<LightAbility>();
		if (playerAbility != null) {
			LightenArea(PlayerController.Instance.Follower.transform.position, playerAbility.TotalRadius, playerAbility.FalloffRadius, 1, LightColor * playerAbility.Color, playerAbility.OnlyApplyOnDarkAreas);
		}

		// The colour changes made this frame appear only after the map is rebuilt here.
		map.Build();
	}

	/// <summary>
	/// Scans a square of floor(2 × radius) + 1 tiles per side, starting at the source's tile minus
	/// the radius. For example, radius 3.5 gives 8 × 8 tiles. Tiles outside the camera window are
	/// skipped.
	/// </summary>
	private void LightenArea(Vector3 position, float totalRadius, float falloffRadius, float sourceIntensity, Color lightColor, bool onlyApplyToDark)
	{
		var map = CameraController.Instance.Map;
		var range = Mathf.FloorToInt(totalRadius * 2) + 1;
		for (int i = 0; i < range; i++) {
			for (int j = 0; j < range; j++) {
				var tilePos = new Vector3((int) (position.x/16 - totalRadius) + i, (int) (position.y/16 - totalRadius) + j, 0);
				if (tilePos.x < StartTileX || tilePos.y < StartTileY || tilePos.x > EndTileX || tilePos.y > EndTileY) continue;
				// Distance is measured in tile units, from the tile index to the source position
				// divided by 16.
				var distance = Vector2.Distance((Vector2)tilePos, (Vector2)position/16);
				float tileIntensity = GetIntensity(distance, falloffRadius, totalRadius, sourceIntensity);

				Color currentColor = map.ColorChannel.GetColor((int) tilePos.x, (int) tilePos.y);
				if (onlyApplyToDark) {
					// Caps the light so that a tile already at 0.5 or brighter in any channel gets
					// none. A tile at 0.25 is capped at 0.5, so it can reach at most about half
					// the light colour.
					tileIntensity = Mathf.Clamp01(Mathf.Min(tileIntensity, (0.5f - currentColor.r) * 2, (0.5f - currentColor.g) * 2, (0.5f - currentColor.b) * 2));
				}

				// Each channel keeps whichever is brighter, the existing tile colour or the scaled
				// light. Alpha is left at the Color default of 1.
				currentColor = new Color(Mathf.Max(currentColor.r, lightColor.r * tileIntensity), Mathf.Max(currentColor.g, lightColor.g * tileIntensity), Mathf.Max(currentColor.b, lightColor.b * tileIntensity));

				map.ColorChannel.SetColor((int) tilePos.x, (int) tilePos.y, currentColor);
			}
		}

		// Every light-affected object gets this source's colour scaled by its distance, including
		// objects out of range, which get intensity 0.
		foreach (LightAffectedObject laObj in GameController.Instance.LightAffectedObjects) {
			var distance = Vector2.Distance(position/16, laObj.transform.position/16);
			float tileIntensity = GetIntensity(distance, falloffRadius, totalRadius, sourceIntensity);
			if (onlyApplyToDark) {
				tileIntensity = Mathf.Clamp01(Mathf.Min(tileIntensity, (0.5f - laObj.AffectedColor.r) * 2, (0.5f - laObj.AffectedColor.g) * 2, (0.5f - laObj.AffectedColor.b) * 2));
			}
			laObj.UpdateColor(lightColor * tileIntensity);
		}
	}

	/// <summary>
	/// Intensity is full inside falloffRadius and falls linearly to 0 at totalRadius, then is
	/// scaled by sourceIntensity. For example, falloff 2, total 12 and distance 7 give 1 − 5/10 =
	/// 0.5.
	/// </summary>
	private float GetIntensity(float distance, float falloffRadius, float totalRadius, float sourceIntensity)
	{
		float intensity = 0;
		if (distance < falloffRadius) {
			intensity = 1;
		} else if (distance < totalRadius) {
			intensity = 1 - (distance - falloffRadius) / (totalRadius - falloffRadius);
		}
		return intensity * sourceIntensity;
	}
}
