using UnityEngine;

/// <summary>
/// Arrival point of a teleport into this map; the object carries the tag "Teleporter".
/// </summary>
public class Teleporter : MonoBehaviour
{
	/// <summary>
	/// Called once the new scene has loaded. It places the player on the teleporter and then pushes
	/// them upward until they are clear of ground collisions.
	/// </summary>
	public void AppearAfterSceneChange()
	{
		OverlayController.Instance.StartFadeIn(Color.black, 0.2f);

		Vector3 position = transform.position;
		position.z = 0;

		PlayerController.Instance.Physics.SetPlayerPosition(position);
		CameraController.Instance.AssignMap();
		CameraController.Instance.FocusPlayer();

		var obstacle = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
		while (obstacle)
		{
			// Obstacles that fail validation do not move the player. The loop still checks again,
			// so it only ends once no collision is reported.
			if (obstacle.collider.GetComponent<Obstacle>() == null || obstacle.collider.GetComponent<Obstacle>().ValidateObstacle())
			{
				position.y += 1;
				PlayerController.Instance.Physics.PhysObject.SetPosition(position);
			}
			obstacle = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
		}
	}
}
