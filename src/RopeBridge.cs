using UnityEngine;

/// <summary>
/// A bridge that sags under the player. OriginalPosition is where it hangs unloaded, so a save
/// made on the bridge stores a height that is still valid after loading.
/// </summary>
public class RopeBridge : MonoBehaviour
{
	public float SagDepth = 3f;
	public float SagSpeed = 30f;

	public Vector3 OriginalPosition { get; protected set; }

	protected BoxCollider2D area;

	void Awake()
	{
		OriginalPosition = transform.position;
		area = GetComponent<BoxCollider2D>();
	}

	void Update()
	{
		float targetY = OriginalPosition.y;
		if (IsPlayerOnBridge())
		{
			targetY -= SagDepth;
		}

		Vector3 position = transform.position;
		position.y += Mathf.Sign(targetY - position.y) * Mathf.Min(Mathf.Abs(targetY - position.y), SagSpeed * Time.deltaTime);
		transform.position = position;
	}

	protected bool IsPlayerOnBridge()
	{
		if (PlayerController.Instance == null || area == null || !PlayerController.Instance.Physics.Collisions.below)
		{
			return false;
		}

		// Standing on it means grounded with the feet within the bridge area.
		Vector3 center = transform.position + new Vector3(area.offset.x, area.offset.y, 0f);
		Vector3 player = PlayerController.Instance.transform.position;
		return Mathf.Abs(player.x - center.x) <= area.size.x / 2f && Mathf.Abs(player.y - center.y) <= area.size.y / 2f + PlayerController.Instance.Sprite.GetUntrimmedBounds().size.y / 2f;
	}
}
