/*
 * Wraps Rewired player 0 in a fixed table of named inputs, so game code can ask by EInputType for
 * presses, holds, releases and auto-repeat. Each InputEntry maps a type to a Rewired action,
 * either a button or one direction of an axis chosen by a signed threshold. The controller's
 * Update advances every entry each frame, clearing per-frame consumption and timing how long each
 * input has been held. Queries go through GetInputEntry to the matching entry. Integer helpers
 * combine opposite directions into -1, 0 or 1.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class InputController : MonoBehaviour {
	List<InputEntry> entries;

	public bool CurrentlyUsingKeyboard {
		get {
			// True when player 0's last active controller is the keyboard. A null last active
			// controller would throw here.
			return ReInput.players.GetPlayer(0).controllers.GetLastActiveController().type == ControllerType.Keyboard;
		}
	}

	void Awake() {
		// A threshold of 0 makes an entry a button. A positive or negative threshold makes it one
		// direction of an axis. Up and Down share "Vertical", and Left and Right share
		// "Horizontal", with thresholds of ±0.3.
		entries = new List<InputEntry>();
		entries.Add(new InputEntry(EInputType.Confirm, "Confirm", 0f));
		entries.Add(new InputEntry(EInputType.Cancel,  "Cancel",  0f));
		entries.Add(new InputEntry(EInputType.Jump,    "Jump",    0f));
		entries.Add(new InputEntry(EInputType.Interact,  "Interact",  0f));
		entries.Add(new InputEntry(EInputType.Menu, "Menu", 0f));
		entries.Add(new InputEntry(EInputType.Up,    "Vertical",   0.3f));
		entries.Add(new InputEntry(EInputType.Down,  "Vertical",   -0.3f));
		entries.Add(new InputEntry(EInputType.Left,  "Horizontal", -0.3f));
		entries.Add(new InputEntry(EInputType.Right, "Horizontal",  0.3f));
		entries.Add(new InputEntry(EInputType.RightMonster, "RightMonster", 0f));
		entries.Add(new InputEntry(EInputType.LeftMonster, "LeftMonster", 0f));
		entries.Add(new InputEntry(EInputType.BuffInfo, "BuffInfo", 0f));
		entries.Add(new InputEntry(EInputType.Map, "Map", 0f));
		// These three flags are set here; GetKeyDown itself sets InputConsumed for every entry
		// whatever this flag holds.
		GetInputEntry(EInputType.Confirm).InputConsumeable = true;
		GetInputEntry(EInputType.Cancel).InputConsumeable = true;
		GetInputEntry(EInputType.Interact).InputConsumeable = true;
	}

	/// <summary>
	/// Gives the Rewired action name that ButtonView looks up for binding hints. Both directions of
	/// an axis map to the same action, and types not listed give an empty string.
	/// </summary>
	public static string GetActionMapping(EInputType inputType) {
		switch (inputType) {
			case EInputType.Confirm: return "Confirm";
			case EInputType.Cancel: return "Cancel";
			case EInputType.Interact: return "Interact";
			case EInputType.Menu: return "Menu";
			case EInputType.RightMonster: return "RightMonster";
			case EInputType.LeftMonster: return "LeftMonster";
			// Navigation axes mapping
			case EInputType.Left: return "Horizontal";
			case EInputType.Right: return "Horizontal";
			case EInputType.Up: return "Vertical";
			case EInputType.Down: return "Vertical";
			case EInputType.BuffInfo: return "BuffInfo";
			case EInputType.Map: return "Map";
			case EInputType.Jump: return "Jump";
		}
		return string.Empty;
	}

	public static InputController Instance {
		// Resolved through GameController on every access, so it needs GameController.Instance to
		// exist.
		get { return GameController.Instance.InputController; }
	}

	void Update() {
		// Must run once per frame: it clears each entry's consumed flag and advances its hold
		// timer, which GetKeyDown and GetKeyDownContinuous depend on.
		foreach (InputEntry entry in entries) {
			entry.Update();
		}
	}

	public bool GetContinueDown() {
		// True for a fresh press of any of the three continue inputs. Each call that succeeds
		// marks that entry consumed for the rest of the frame.
		return GetKeyDown(EInputType.Confirm) || GetKeyDown(EInputType.Cancel) || GetKeyDown(EInputType.Interact);
	}

	public bool GetKeyDown(EInputType type) {
		// All query methods assume the type is in the table. An unlisted type makes GetInputEntry
		// return null, and the call then throws.
		return GetInputEntry(type).GetKeyDown();
	}

	public bool GetKeyDownContinuous(EInputType type) {
		return GetInputEntry(type).GetKeyDownContinuous();
	}

	public bool GetKeyUp(EInputType type) {
		return GetInputEntry(type).GetKeyUp();
	}

	public bool GetKey(EInputType type) {
		return GetInputEntry(type).GetKey();
	}

	public int GetHorizontalAxis() {
		// Left and Right test opposite sides of one axis against ±0.3, so at most one can be held;
		// otherwise 0 is returned.
		if (GetKey(EInputType.Left))
			return -1;
		if (GetKey(EInputType.Right))
			return 1;
		return 0;
	}

	public int GetVerticalAxis() {
		if (GetKey(EInputType.Down))
			return -1;
		if (GetKey(EInputType.Up))
			return 1;
		return 0;
	}

	public int GetHorizontalAxisContinuous() {
		// Same as the held version but using auto-repeat, so holding Left gives -1 on the press,
		// after 0.3 s, and then about every 0.05 s.
		if (GetKeyDownContinuous(EInputType.Left))
			return -1;
		if (GetKeyDownContinuous(EInputType.Right))
			return 1;
		return 0;
	}

	public int GetVerticalAxisContinuous() {
		if (GetKeyDownContinuous(EInputType.Down))
			return -1;
		if (GetKeyDownContinuous(EInputType.Up))
			return 1;
		return 0;
	}

	/// <summary>
	/// Linear search in registration order; the first entry with the type wins, and null is
	/// returned when none matches.
	/// </summary>
	public InputEntry GetInputEntry(EInputType type) {
		foreach (InputEntry entry in entries) {
			if (entry.InputType == type)
			{
				return entry;
			}
		}
		return null;
	}
}

/// <summary>
/// Per-input state for one Rewired action, read from player 0.
/// </summary>
public class InputEntry
{
	public InputEntry (EInputType inputType, string actionName, float axisTreshhold) {
		this.InputType = inputType;
		this.ActionName = actionName;
		this.AxisTreshhold = axisTreshhold;
	}

	public EInputType InputType { get; set;}
	public string ActionName { get; set;}
	public bool InputConsumeable { get; set;}
	/// <summary>
	/// Set by a successful GetKeyDown and cleared in Update, so a press is reported to only the
	/// first caller in a frame.
	/// </summary>
	public bool InputConsumed { get; set;}
	public float AxisTreshhold { get; set;}

	/// <summary>
	/// Seconds the input has been held since release or since the last repeat fired.
	/// </summary>
	protected float continuousDownTime;
	/// <summary>
	/// False until the first repeat after the 0.3 s delay. It is reset on release, so every new
	/// hold waits the full delay again.
	/// </summary>
	protected bool isContinuousInput;

	public void Update() {
		InputConsumed = false;
		// Release zeroes the timer and leaves repeat mode. Holding adds the frame time.
		if (GetKey()) {
			continuousDownTime += Time.deltaTime;
		} else {
			continuousDownTime = 0f;
			isContinuousInput = false;
		}
	}

	public bool GetKeyDownContinuous() {
		// Repeat timing: true on the press itself, then once the hold passes 0.3 s, then each time
		// a further 0.05 s accumulates. Each firing resets the timer. The timer only grows in
		// Update, so the rate depends on the frame rate: at 60 fps a repeat fires about every
		// fourth frame.
		if (GetKeyDown())
			return true;

		if (isContinuousInput) {
			if (continuousDownTime > 0.05f) {
				continuousDownTime = 0f;
				return true;
			}
		} else {
			if (continuousDownTime > 0.3f) {
				continuousDownTime = 0f;
				isContinuousInput = true;
				return true;
			}
		}
		return false;
	}

	public bool GetKeyDown() {
		if (InputConsumed)
			return false;

		// Axis entries detect a crossing between the previous and current value. For Down at -0.3,
		// a previous value of -0.1 and a current value of -0.5 counts as a press, and staying at
		// -0.5 does not.
		if (AxisTreshhold < 0) {
			if (ReInput.players.GetPlayer(0).GetAxis(ActionName) <= AxisTreshhold && ReInput.players.GetPlayer(0).GetAxisPrev(ActionName) > AxisTreshhold) {
				InputConsumed = true;
				return true;
			}
		} else if (AxisTreshhold > 0) {
			if (ReInput.players.GetPlayer(0).GetAxis(ActionName) >= AxisTreshhold && ReInput.players.GetPlayer(0).GetAxisPrev(ActionName) < AxisTreshhold) {
				InputConsumed = true;
				return true;
			}
		} else if (ReInput.players.GetPlayer(0).GetButtonDown(ActionName)) {
			InputConsumed = true;
			return true;
		}

		return false;
	}

	public bool GetKeyUp() {
		// Reads the button release of the action name directly, with no threshold and no
		// consumption.
		return ReInput.players.GetPlayer(0).GetButtonUp(ActionName);
	}

	public bool GetKey() {
		// Axis entries are held while the value is strictly beyond the threshold, so exactly -0.3
		// does not hold Down.
		if (AxisTreshhold < 0) {
			if (ReInput.players.GetPlayer(0).GetAxis(ActionName) < AxisTreshhold)
				return true;
		} else if (AxisTreshhold > 0) {
			if (ReInput.players.GetPlayer(0).GetAxis(ActionName) > AxisTreshhold)
				return true;
		} else {
			return ReInput.players.GetPlayer(0).GetButton(ActionName);
		}
		return false;
	}

	public KeyCode GetDisplayKeycode() {
		// Returns Space for every entry.
		return KeyCode.Space;
	}
}
