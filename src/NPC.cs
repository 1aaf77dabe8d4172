using UnityEngine;

/// <summary>
/// A character of the map: the speaker of dialogues (name and portrait), the trainer of an
/// encounter, and the owner of an optional follower monster that walks behind it.
/// </summary>
public class NPC : MonoBehaviour
{
	public string Name;
	public Vector2 PortraitOffset;
	/// <summary>
	/// Prefab with an NPCFollower, created next to the NPC at Start.
	/// </summary>
	public GameObject FollowerPrefab;

	/// <summary>
	/// Replaces the localized Name when set, e.g. the name the player gave the familiar.
	/// </summary>
	public string NameOverride { get; set; }

	public NPCFollower FollowerInstance { get; protected set; }

	protected Vector3 preCombatPosition;
	protected float preCombatDirection;
	protected Vector3 combatPosition;

	void Start()
	{
		if (FollowerPrefab != null && GameController.Instance != null)
		{
			FollowerInstance = Utils.InstantiateInLevel(FollowerPrefab).GetComponent<NPCFollower>();
			FollowerInstance.FollowingTarget = gameObject;
			FollowerInstance.SetVisible(true);
		}
	}

	void Update()
	{
		// The follower switches itself off while its NPC is hidden or fighting; it comes back
		// with the NPC once the combat is over.
		if (FollowerInstance != null && !FollowerInstance.gameObject.activeSelf && !GameStateManager.Instance.IsCombat())
		{
			FollowerInstance.gameObject.SetActive(true);
		}
	}

	public string GetName()
	{
		if (NameOverride != null && NameOverride != string.Empty)
		{
			return NameOverride;
		}
		return Utils.LocalizeString(Name);
	}

	/// <summary>
	/// Fades out like the enemies and reappears at position, behind them and facing the player.
	/// </summary>
	public void StartCombat(Vector3 position)
	{
		preCombatPosition = transform.position;
		preCombatDirection = transform.localScale.x;
		combatPosition = position;

		ColorTween.StartTween(gameObject, GameDefines.Gray, GameDefines.White, 0.2f);
		ColorTween.QueueTween(gameObject, GameDefines.White, GameDefines.WhiteZeroA, 0.3f);
		Timer.StartTimer(gameObject, 0.5f, PositionForCombat);
	}

	protected void PositionForCombat()
	{
		transform.position = combatPosition;
		transform.localScale = Utils.VectorChangeX(transform.localScale, -CombatController.Instance.Direction);
		ColorTween.StartTween(gameObject, GameDefines.WhiteZeroA, GameDefines.White, 0.3f);
		ColorTween.QueueTween(gameObject, GameDefines.White, GameDefines.Gray, 0.3f);
	}

	/// <summary>
	/// Returns to where the NPC stood before the combat.
	/// </summary>
	public void EndCombat()
	{
		transform.position = preCombatPosition;
		transform.localScale = Utils.VectorChangeX(transform.localScale, preCombatDirection);
		ColorTween.StartTween(gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.3f);
	}
}
