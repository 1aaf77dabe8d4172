/*
 * Consumable that needs no target and, once the player confirms, teleports the player to
 * TeleportSceneName.
 */
using UnityEngine;

public class CrystalShard : Consumable {
	public AudioClip SFXTeleport;
	public string TeleportSceneName;
	
	public override bool NeedsTarget {
		get { return false; }
	}
	
	/// <summary>
	/// Overrides the parameterless BaseItem.Use, so it only opens a yes/no popup. The confirm and
	/// cancel callbacks do the actual work.
	/// </summary>
	public override void Use () {
		PopupController.Instance.ShowRequest(GetName(), Utils.LOCA("Teleport back to Keeper's Stronghold?", ELoca.UI ), new PopupController.PopupDelegate(ConfirmOpen), new PopupController.PopupDelegate(CancelOpen));
	}
	
	/// <summary>
	/// The follower's explore action is cancelled and the menus are closed before the teleport
	/// scene change starts at the player's current position.
	/// </summary>
	protected void ConfirmOpen () {
		PlayerController.Instance.Follower.CancelExploreAction();
		OverlayController.Instance.StartFadeOut(Color.black, 0.2f);
		UIController.Instance.IngameMenu.Inventory.Close();
		UIController.Instance.IngameMenu.BaseMenu.Close();
		GameController.Instance.StartSceneChange(TeleportSceneName, PlayerController.Instance.transform.position, GameController.SceneChangeType.Teleport, 0.3f, string.Empty, false);
		UIController.Instance.ShowSavingSign();
		// One shard is removed only on confirm, after the scene change has been requested.
		PlayerController.Instance.Inventory.RemoveItem(this, 1, 0);
	}
	
	protected void CancelOpen () {
		// Cancelling keeps the shard and ends the inventory's pending consumable action.
		UIController.Instance.IngameMenu.Inventory.QuitConsumableAction();
	}
}
