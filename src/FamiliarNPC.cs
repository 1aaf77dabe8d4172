/*
 * Shows this NPC either as the familiar or, when the player's current familiar has the same ID as
 * FamiliarPrefab, as the wolf. It swaps in the matching Monster, reinitialises MonsterVisuals and
 * offsets the local position. The original position and sprite size are captured in Awake, so
 * repeated calls offset from the same base.
 */
using UnityEngine;

public class FamiliarNPC : MonoBehaviour {

	public GameObject FamiliarPrefab;
	public GameObject WolfPrefab;
	public float FlyingOffset;
	public bool AutoUpdateFamiliarVisuals;

	protected Vector3 originalPosition;
	protected Vector2 originalSpriteSize;

	void Awake()
	{
		originalPosition = transform.localPosition;
		originalSpriteSize = GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
		if (AutoUpdateFamiliarVisuals) {
			UpdateFamiliarVisuals();
		}
	}

	public Monster Monster
	{
		get; protected set;
	}

	public void UpdateFamiliarVisuals()
	{
		if (PlayerController.Instance.Monsters.Familiar != null && FamiliarPrefab.GetComponent<Monster>().ID == PlayerController.Instance.Monsters.Familiar.ID) {
			// wolf
			GetComponent<tk2dBaseSprite>().SetSprite(WolfPrefab.GetComponent<tk2dBaseSprite>().spriteId);
			GetComponent<tk2dSpriteAnimator>().Library = WolfPrefab.GetComponent<tk2dSpriteAnimator>().Library;
			GetComponent<tk2dSpriteAnimator>().Play("idle");
			Monster = WolfPrefab.GetComponent<Monster>();

			// Raises the NPC by half the height difference, rounded. For example, a 48-unit wolf
			// replacing a 32-unit sprite moves up 8.
			transform.localPosition = originalPosition + Vector3.up * Mathf.RoundToInt((WolfPrefab.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y - originalSpriteSize.y)/2f);
			GetComponent<MonsterVisuals>().Init(Monster, GetComponent<tk2dSpriteAnimator>());
		} else {
			transform.localPosition = originalPosition + Vector3.up * FlyingOffset;
			Monster = FamiliarPrefab.GetComponent<Monster>();
			GetComponent<MonsterVisuals>().Init(Monster, GetComponent<tk2dSpriteAnimator>());
		}
	}
}
