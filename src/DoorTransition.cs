/*
 * Doorway that moves the player between indoor and outdoor maps. Interact computes the room cell
 * the door sits in, finds a world map containing that cell whose indoor flag differs from the
 * current map, and starts a door scene change. After loading, AppearAfterSceneChange fades in,
 * places the player at this door, re-targets the camera, and pushes the player upward until they
 * no longer collide with ground.
 */
using UnityEngine;

public class DoorTransition : Interactable {

	public bool Invisible;

	protected override void Awake()
	{
		base.Awake();

		if (GameController.Instance != null) {
			// Registers this door as the scene's transition door; a later door replaces an earlier
			// one.
			GameController.Instance.DoorTransion = this;
		}
	}

	public override string GetInteractTitle()
	{
		if (PlayerController.Instance.Minimap.CurrentEntry.MapData.IsIndoor) {
			return Utils.LOCA("Leave", ELoca.UI);
		}

		return Utils.LOCA("Enter", ELoca.UI);
	}

	public override void Interact()
	{
		base.Interact();

		if (Disabled) return;
		if (!GameStateManager.Instance.IsExploring()) return;

		var roomPos = PlayerController.Instance.Minimap.CurrentEntry.Position;
		OverlayController.Instance.StartFadeOut(Color.black, 0.2f);

		// Rooms are 480 by 320 units. For example, a door at (1000, 100) lies in cell (2, 0),
		// which is then offset by the current entry's position.
		var posInCurrentMap = new Vector2((int) (transform.position.x/480f), (int) (transform.position.y/320f)) + roomPos;

		foreach (MapData m in GameController.Instance.WorldData.Maps) {
			if (m.Contains(posInCurrentMap) && m.IsIndoor != PlayerController.Instance.Minimap.CurrentEntry.MapData.IsIndoor) {
				GameController.Instance.StartSceneChange(m.SceneName, Vector3.zero, GameController.SceneChangeType.DoorTransition);
				UIController.Instance.ShowSavingSign();
				PlayerController.Instance.Follower.CancelExploreAction();
				UIController.Instance.AreaTitle.Hide();
				break;
			}
		}
	}

	public void AppearAfterSceneChange()
	{
		OverlayController.Instance.StartFadeIn(Color.black, 0.2f);

		var position = transform.position;
		position.z = 0;

		PlayerController.Instance.Physics.SetPlayerPosition (position);
		CameraController.Instance.AssignMap ();
		CameraController.Instance.FocusPlayer ();

		var obstacle = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
		// Each pass raises the player by one unit while the ground hit is a non-Obstacle collider
		// or an Obstacle that validates.
		while (obstacle)
		{
			if (obstacle.collider.GetComponent<Obstacle>() == null || obstacle.collider.GetComponent<Obstacle>().ValidateObstacle())
			{
				position.y += 1;
				PlayerController.Instance.Physics.PhysObject.SetPosition(position);
			}
			obstacle = PlayerController.Instance.Physics.PhysObject.CheckGroundCollision();
		}
	}
}
