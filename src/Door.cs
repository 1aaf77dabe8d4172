/*
 * A locked door uses one key for the current map area, fades out, hides its lock and destroys
 * itself. It records the opening on a minimap entry so it stays gone: the linked map's entry with
 * LinkedDoorId when LinkedDoorMap is set, otherwise its own ID on the current entry. Until it
 * starts opening, it checks that same record each frame and destroys itself if the record is set.
 * Without a key, it plays a cancel sound and shows a message naming the required area key.
 */
using UnityEngine;
using System;

public class Door : Interactable {
	public AudioClip SFXOpenDoor;
	public tk2dSprite Lock;

	public string ActivateBoolOnOpen = string.Empty;
	public string LinkedDoorMap;
	public int LinkedDoorId;

	protected MapSettings mapSettings;
	
	/// <summary>
	/// Set once a key is used. It blocks further interaction and stops the per-frame check while
	/// the fade plays.
	/// </summary>
	protected bool isOpening;

	public override bool ConsumesInteraction () {
		return true;
	}

	public override bool CanInteract()
	{
		return !isOpening;
	}

	public override void Interact()
	{
		base.Interact();

		InventoryItem item = PlayerController.Instance.Inventory.GetKey(mapSettings.MapData.MapArea);
		if (item != null) {
			PlayerController.Instance.Inventory.RemoveItem(item.Item, 1, 0);
			UIController.Instance.Minimap.UpdateKeys();

			SFXController.Instance.PlaySFX(SFXOpenDoor, 1, 1);

			// The door tweens from grey to white over 0.2 s, then to transparent over 0.3 s after
			// a 0.2 s delay. The timers at 0.2 s and 0.5 s match the end of each tween.
			ColorTween.StartTween(gameObject, Color.gray, Color.white, 0.2f, ColorTween.Type.Linear);
			ColorTween.QueueTween(gameObject, Color.white, new Color(1, 1, 1, 0), 0.3f, ColorTween.Type.Linear, 0.2f);

			Timer.StartTimer(gameObject, 0.2f, HideLock);
			Timer.StartTimer(gameObject, 0.5f, Disappear);

			if (LinkedDoorMap != string.Empty) {
				PlayerController.Instance.Minimap.GetMapEntry(LinkedDoorMap).ActivateInteractable(LinkedDoorId);
			} else {
				PlayerController.Instance.Minimap.CurrentEntry.ActivateInteractable(ID);
			}

			if (ActivateBoolOnOpen != string.Empty) {
				ProgressManager.Instance.SetBool(ActivateBoolOnOpen);
			}

			isOpening = true;
		} else {
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel, 1, 1);
			PopupController.Instance.ShowMessage(Utils.LOCA("Locked", ELoca.UI), string.Format(Utils.LOCA("{0} key required", ELoca.UI), mapSettings.MapData.MapArea.GetComponent<MapArea>().GetName()));
		}
	}

	private void HideLock()
	{
		Lock.gameObject.SetActive(false);
	}

	private void Disappear()
	{
		Destroy(gameObject);
	}

	protected override void Awake()
	{
		base.Awake();
		// The scene needs an object tagged MapSettings, because Interact reads its map area to
		// find the matching key.
		mapSettings = GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>();

		if (GameController.Instance != null) {
			GameController.Instance.Doors.Add(this);
		}
	}

	protected override void Update () {
		if (GameController.Instance == null) return;
		
		if (!isOpening) CheckIfDoorWasOpened();
	}

	public void CheckIfDoorWasOpened()
	{
		if (PlayerController.Instance != null && PlayerController.Instance.Minimap.CurrentEntry != null) {
			if (LinkedDoorMap != string.Empty) {
				if (PlayerController.Instance.Minimap.GetMapEntry(LinkedDoorMap).IsInteractableActivated(LinkedDoorId)) {
					Destroy(gameObject);
				}
			} else {
				if (PlayerController.Instance.Minimap.CurrentEntry.IsInteractableActivated(ID)) {
					Destroy(gameObject);
				}
			}
		}
	}
}
