/*
 * Shows which input is bound to one EInputType, read from player 0's most recently used Rewired
 * controller. With a gamepad it shows a face or shoulder button sprite. With a keyboard or an
 * unbound action it shows a key frame sized to the key name. UpdateKey runs when the component is
 * enabled and when SetKeyType changes the input. Each frame, Update switches all three visuals
 * between a dim tint and their normal colors, so the hint blinks.
 */
using UnityEngine;
using Rewired;

public class ButtonView : MonoBehaviour {

	public tk2dSprite Button;
	public tk2dSlicedSprite Key;
	public tk2dTextMesh KeyName;
	public EInputType InputType = EInputType.Interact;

	protected Color KeyNameOriginalColor;
	protected float dTimeAcc;

	/// <summary>
	/// Waits until the game and input singletons exist, so an object enabled before them keeps its
	/// old visuals until SetKeyType or UpdateKey is called later.
	/// </summary>
	void OnEnable() {
		if (GameController.Instance != null && InputController.Instance != null) {
			UpdateKey();
		}
	}

	/// <summary>
	/// In keyboard mode the key frame is visible, so its dimensions give the size. In gamepad mode
	/// the button sprite's untrimmed bounds give it.
	/// </summary>
	public Vector2 GetSize() {
		if (Key.gameObject.activeSelf)
			return Key.dimensions;
		return Button.GetUntrimmedBounds().size;
	}

	public void SetKeyType(EInputType inputType) {
		InputType = inputType;
		UpdateKey();
	}

	/// <summary>
	/// Finds the first element bound to the input's Rewired action on the last active controller.
	/// An action with no binding falls through to the blank-key case.
	/// </summary>
	public void UpdateKey() {
		Controller controller = ReInput.players.GetPlayer(0).controllers.GetLastActiveController();
		ActionElementMap actionMap = ReInput.players.GetPlayer(0).controllers.maps.GetFirstElementMapWithAction(controller, InputController.GetActionMapping(InputType), true);

		if (actionMap != null) {
			// A last active controller that is null or not a joystick takes the keyboard branch.
			// Gamepad element names with no matching case get the neutral button sprite.
			if (controller != null && controller.type == ControllerType.Joystick) {
				// Button hints
				SetGamepadMode(true);
				if (actionMap.elementIdentifierName == "A") {
					Button.SetSprite("ButtonA");
				} else if (actionMap.elementIdentifierName == "B") {
					Button.SetSprite("ButtonB");
				} else if (actionMap.elementIdentifierName == "X") {
					Button.SetSprite("ButtonX");
				} else if (actionMap.elementIdentifierName == "Y") {
					Button.SetSprite("ButtonY");
				} else if (actionMap.elementIdentifierName == "Left Shoulder") {
					Button.SetSprite("ButtonLB");
				} else if (actionMap.elementIdentifierName == "Right Shoulder") {
					Button.SetSprite("ButtonRB");
				} else if (actionMap.elementIdentifierName == "Left Trigger") {
					Button.SetSprite("ButtonLT");
				} else if (actionMap.elementIdentifierName == "Right Trigger") {
					Button.SetSprite("ButtonRT");
				}
				// PS3
				else if (actionMap.elementIdentifierName == "Cross") {
					Button.SetSprite("ButtonCross");
				} else if (actionMap.elementIdentifierName == "Square") {
					Button.SetSprite("ButtonSquare");
				} else if (actionMap.elementIdentifierName == "Circle") {
					Button.SetSprite("ButtonCircle");
				} else if (actionMap.elementIdentifierName == "Triangle") {
					Button.SetSprite("ButtonTriangle");
				} else if (actionMap.elementIdentifierName == "L1") {
					Button.SetSprite("ButtonL1");
				} else if (actionMap.elementIdentifierName == "L2") {
					Button.SetSprite("ButtonL2");
				} else if (actionMap.elementIdentifierName == "R1") {
					Button.SetSprite("ButtonR1");
				} else if (actionMap.elementIdentifierName == "R2") {
					Button.SetSprite("ButtonR2");
				} else {
					Button.SetSprite("ButtonNeutral");
				}
			} else {
				// Keyboard hints
				SetGamepadMode(false);
				string keyName = actionMap.elementIdentifierName;
				// Names longer than five characters are cut to three plus a dot, so "Escape"
				// becomes "Esc." while "Space" is kept whole.
				if (keyName.Length > 5)
					keyName = keyName.Substring(0, 3) + ".";
				KeyName.text = keyName;
				// The measured text width is made odd and then padded by 8: a width of 20 becomes
				// 19, giving a frame 27 wide. A width of 21 stays 21 and gives 29.
				int sX = (int)KeyName.GetEstimatedMeshBoundsForString(keyName).size.x;
				if (sX % 2 == 0)
					sX--;
				Key.dimensions = new Vector2(sX + 8, Key.dimensions.y);
			}
		} else {
			// Unbound action
			SetGamepadMode(false);
			// An unbound action shows a blank label in a frame 12 wide, keeping the frame's
			// height.
			KeyName.text = " ";
			Key.dimensions = new Vector2(12, Key.dimensions.y);
		}
	}

	/// <summary>
	/// Only one form of hint is visible at a time: the gamepad button sprite, or the key frame
	/// together with its label.
	/// </summary>
	void SetGamepadMode(bool isGamepadMode) {
		Button.gameObject.SetActive(isGamepadMode);
		Key.gameObject.SetActive(!isGamepadMode);
		KeyName.gameObject.SetActive(!isGamepadMode);
	}

	void Update() {
		dTimeAcc += Time.deltaTime;
		// The time since level load has the accumulated update time subtracted, up to 0.5 s.
		// During this component's first half second of updates the phase therefore stands still,
		// and after that it flips every 0.5 s. At an adjusted time of 1.2, (int)2.4 = 2 is even,
		// so the hint is dim; at 1.6, 3 is odd, so it is normal.
		bool blink = ((int)((Time.timeSinceLevelLoad - Mathf.Min(dTimeAcc, 0.5f)) * 2) % 2) == 0;
		if (blink) {
			Button.color = new Color(0.4f, 0.4f, 0.4f);
			Key.color = new Color(0.4f, 0.4f, 0.4f);
			KeyName.color = new Color(KeyNameOriginalColor.r * 0.75f, KeyNameOriginalColor.g * 0.75f, KeyNameOriginalColor.b * 0.75f);
		} else {
			Button.color = GameDefines.Gray;
			Key.color = GameDefines.Gray;
			KeyName.color = KeyNameOriginalColor;
		}
	}

	void Awake() {
		// The label's starting color is saved before Update tints it, so the normal phase can
		// restore it and the dim phase can scale it by 0.75.
		KeyNameOriginalColor = KeyName.color;
	}
}
