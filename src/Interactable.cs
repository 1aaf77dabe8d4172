/*
 * Base class for things the player can use. At Start it sets visibility from two progress flags
 * and offers virtual hooks for interacting, being hit by attacks, and touch. The default Interact
 * and PlayerContact forward to a ScriptOwner on the same object if there is one.
 */
using UnityEngine;

public class Interactable : MonoBehaviour {

	public bool Disabled
	{
		get; set;
	}

	public string AppearBool;
	public string DisappearBool;
	public InteractableType InteractableType;
	/// <summary>
	/// Defaults to −1 and is read-only in the inspector. Doors use it as their key on minimap
	/// entries.
	/// </summary>
	[ReadOnly]
	public int ID = -1;
	
	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		if (GameController.Instance == null) return;

		CheckVisibility();
	}

	public virtual void CheckVisibility()
	{
		// DisappearBool takes priority: when it is set, the object hides even if AppearBool is
		// also set. An empty AppearBool leaves the object visible.
		if (DisappearBool != null && DisappearBool != string.Empty && ProgressManager.Instance.GetBool(DisappearBool)) {
			gameObject.SetActive(false);
		} else if (AppearBool != null && AppearBool != string.Empty && !ProgressManager.Instance.GetBool(AppearBool)) {
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);
		}
	}

	protected virtual void Update()
	{
	}

	public virtual bool CanInteract()
	{
		return true;
	}

	public virtual string GetInteractTitle()
	{
		if (GetComponent<NPC>() != null) {
			return Utils.LOCA("Talk", ELoca.UI);
		}
		return Utils.LOCA("Interact", ELoca.UI);
	}

	public virtual bool ConsumesInteraction()
	{
		return false;
	}

	public virtual void Interact()
	{
		var script = GetComponent<ScriptOwner>();
		if (script != null) {
			script.Interact();
		}
	}

	public virtual void TriggeredByAttack(AttackAbility attack)
	{
	}

	public virtual void PlayerContact()
	{
		var script = GetComponent<ScriptOwner>();
		if (script != null) {
			script.Touch();
		}
	}
}
