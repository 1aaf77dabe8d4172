/*
 * Counts horizontal distance walked while exploring and, once it reaches a randomly drawn
 * encounter distance, searches for flat ground on which to place the two sides of a fight. Update
 * adds the per-frame horizontal movement, as a fraction of the current encounter value, to a
 * shared accumulator. When the accumulator reaches 1, TryToStartCombat tries a grid of offsets
 * behind and ahead of the player. Each candidate is checked by raycasting to the ground. Only a
 * successful placement resets the accumulator and draws a new encounter distance.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class RandomMonsterEncounters : MonoBehaviour {
	/// <summary>
	/// Per-frame horizontal moves of this size or more are ignored, so jumps in position do not
	/// count as walked distance.
	/// </summary>
	const float distanceTreshhold = 20;
	const float raycastCheckHeight = 128;
	const float raycastCheckYOffset = 64;
	const float raycastCheckXOffset = 25;
	const float raycastCheckMaxHeightDifference = 40;
	/// <summary>
	/// The two sides are placed this far apart, half on each side of the player's position.
	/// </summary>
	const float contrahentsDistance = 160;
	
	[SerializeField] float EncounterRangeMin = 600;
	[SerializeField] float EncounterRangeMax = 900;
	[SerializeField] List<MonsterEncounter.EncounterConfig> EncounterDefinitions;
	/// <summary>
	/// Remembers the list size between inspector validations, so only newly added entries get
	/// defaults.
	/// </summary>
	[HideInInspector][SerializeField] int oldEncounterDefinionsSize;
	
	/// <summary>
	/// Tried in order for each side; the distance offsets shift a side inward or outward along the
	/// facing direction.
	/// </summary>
	static float[] possibleDistanceOffsets = { 0, -16, 16, -32, 32, -48 };
	static float[] possiblePositionOffsets = { 0, -24, 24 };
	
	/// <summary>
	/// Static, so all instances add to one running fraction, which is kept when an instance is
	/// destroyed.
	/// </summary>
	static float distanceAccumulatedPercent;
	/// <summary>
	/// Distance to walk for a full encounter, drawn from 600 to 900. Zero means it has not been
	/// drawn yet.
	/// </summary>
	float currentEncounterValue;
	Vector3 oldPlayerPosition = Vector3.zero;
	
	float totalWeight;
	
	void OnValidate() {
		if (EncounterDefinitions.Count > oldEncounterDefinionsSize) {
			for (int i = oldEncounterDefinionsSize; i < EncounterDefinitions.Count; i++) {
				EncounterDefinitions[i].SetDefaults();
			}
		}
		oldEncounterDefinionsSize = EncounterDefinitions.Count;
	}
	
	// Use this for initialization
	void Start() {
		// Calc total weight
		totalWeight = 0f;
		foreach (var encounter in EncounterDefinitions) {
			// Summed once at start from the current definitions; later edits to the list do not
			// change it.
			totalWeight += encounter.weight;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (GameController.Instance == null)
			return;
		
		// The position is read before the state check. When not exploring, the method returns
		// without storing it, so the first exploring frame compares against the last exploring
		// position, and a gap of 20 or more is skipped.
		Vector3 dPos = PlayerController.Instance.transform.position;
		float dX = Mathf.Abs(dPos.x - oldPlayerPosition.x);
		
		if (!GameController.Instance.GameState.State.IsState(GameStateManager.GameStates.Exploring))
			return;
				
		// The zero check skips the very first frame, when no previous position exists.
		if (oldPlayerPosition != Vector3.zero && dX < distanceTreshhold) {
			if (currentEncounterValue == 0f) {
				DetermineNewEncounterValue();
			}
			// With an encounter value of 750 and 5 units walked per frame, each frame adds about
			// 0.0067, so 150 frames reach 1.
			distanceAccumulatedPercent += (dX / currentEncounterValue);
			// If no legal placement is found, the fraction stays at or above 1, and placement is
			// tried again on every later frame with movement.
			if (distanceAccumulatedPercent >= 1f && TryToStartCombat()) {
				distanceAccumulatedPercent = 0;
				DetermineNewEncounterValue();
			}
		}
		oldPlayerPosition = dPos;
	}
	
	bool TryToStartCombat() {
		PlayerController player = PlayerController.Instance;
		
		// The outer offset moves both sides together, while the inner loops search the player side
		// first and then the enemy side for a matching ground height.
		for (int i = 0; i < possiblePositionOffsets.Length; i++) {
			for (int j = 0; j < possibleDistanceOffsets.Length; j++) {
				// Check player position
				Vector3 playerPos = player.transform.position + Vector3.right * (possibleDistanceOffsets[j] - contrahentsDistance/2) * player.Direction;
				playerPos.x += possiblePositionOffsets[i] * player.Direction;
				if (TestForLegalPosition(ref playerPos, player.Direction, true)) {
					for (int k = 0; k < possibleDistanceOffsets.Length; k++) {
						// Check enemy position
						Vector3 enemyPos = player.transform.position + Vector3.left * (possibleDistanceOffsets[k] - contrahentsDistance/2) * player.Direction;
						enemyPos.x += possiblePositionOffsets[i] * player.Direction;
						if (TestForLegalPosition(ref enemyPos, -player.Direction, true)) {
							// Check height difference
							if (Mathf.Abs(playerPos.y - enemyPos.y) <= raycastCheckMaxHeightDifference) {
								StartCombat(playerPos, enemyPos);
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}
	
	void StartCombat(Vector3 playerPos, Vector3 enemyPos) {
	}
	
	/// <summary>
	/// Checks that the ground under a spot is flat. Casts are made at offsets of 25·(1 - i) along
	/// dir: +25, 0, -25 and, when playerMonsters is true, -50. Every cast must hit, and each hit
	/// must be within 1 unit in height of the previous one. On success the position's y is set to
	/// the last hit, so the caller gets a grounded point.
	/// </summary>
	bool TestForLegalPosition(ref Vector3 position, int dir, bool playerMonsters)
	{
		RaycastHit2D last = new RaycastHit2D();
		for (int i = 0; i < 4; i++) {
			if (i == 3 && !playerMonsters)
				break;
			// Raycast down
			RaycastHit2D result = CheckForGround(position + (Vector3.right * dir * raycastCheckXOffset * (1 - i)));
			if (result.collider == null)
				return false;
			
			// Compare height differences between raycasts
			if (i != 0) {
				if (Mathf.Abs(result.point.y - last.point.y) > 1) {
					return false;
				}
			}
			last = result;
		}
		position.y = last.point.y;
		
		return true;
	}
	
	RaycastHit2D CheckForGround(Vector3 position) {
		// Casts 128 units down from 64 above the point, so ground between 64 above and 64 below is
		// found, using the player's collision mask.
		return Physics2D.Raycast(position + Vector3.up * raycastCheckYOffset, Vector2.down, raycastCheckHeight, PlayerController.Instance.Physics.CollisionMask);
	}
	
	void DetermineNewEncounterValue() {
		// Draws a new distance from the inspector range.
		currentEncounterValue = Random.Range(EncounterRangeMin, EncounterRangeMax);
	}
}
