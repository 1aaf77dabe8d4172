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

		// Obstacles that fail validation remove themselves, so the check is simply repeated.
		var obstacle = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
		while (obstacle)
		{
			if (obstacle.collider.GetComponent<Obstacle>() != null && !obstacle.collider.GetComponent<Obstacle>().ValidateObstacle())
			{
			}
			else if (obstacle.collider.transform.parent != null && obstacle.collider.transform.parent.GetComponent<Obstacle>() != null && !obstacle.collider.transform.parent.GetComponent<Obstacle>().ValidateObstacle())
			{
			}
			else
			{
				position.y += 1;
				PlayerController.Instance.Physics.PhysObject.SetPosition(position);
			}
			obstacle = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
		}
	}
}
