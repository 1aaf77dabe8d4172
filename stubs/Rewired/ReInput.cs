// Stand-in for Rewired's ReInput (Rewired): the input system's entry point. One player (id 0) with one controller, the keyboard,
// read from UnityEngine.Input. The game's actions and the default keyboard map are built in:
//
//   action        kind    default keys
//   Confirm       button  Return
//   Cancel        button  Escape, Backspace
//   Jump          button  Space
//   Interact      button  E
//   Menu          button  P
//   Horizontal    axis    RightArrow (+), LeftArrow (-)
//   Vertical      axis    UpArrow (+), DownArrow (-)
//   LeftMonster   button  Q
//   RightMonster  button  W
//   BuffInfo      button  LeftShift
//   Map           button  M
//
// (Tab is left free: the game's cheat menu reads it directly.) The state starts over with these defaults when the engine is reset
// (EnginePlayer.Reset destroys the hidden object that runs the InputMapper each frame).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Rewired
{
	public static class ReInput
	{
		public sealed class PlayerHelper
		{
			readonly Player player = new Player();

			public Player GetPlayer(int playerId) { return playerId == 0 ? player : null; }
		}

		static PlayerHelper playerHelper;
		static GameObject updater;
		static bool updaterMade;

		public static PlayerHelper players
		{
			get { Ensure(); return playerHelper; }
		}

		internal static readonly InputAction[] actions =
		{
			new InputAction(RewiredConsts.Action.Confirm, "Confirm", InputActionType.Button),
			new InputAction(RewiredConsts.Action.Cancel, "Cancel", InputActionType.Button),
			new InputAction(RewiredConsts.Action.Jump, "Jump", InputActionType.Button),
			new InputAction(RewiredConsts.Action.Interact, "Interact", InputActionType.Button),
			new InputAction(RewiredConsts.Action.Menu, "Menu", InputActionType.Button),
			new InputAction(RewiredConsts.Action.Horizontal, "Horizontal", InputActionType.Axis),
			new InputAction(RewiredConsts.Action.Vertical, "Vertical", InputActionType.Axis),
			new InputAction(RewiredConsts.Action.LeftMonster, "LeftMonster", InputActionType.Button),
			new InputAction(RewiredConsts.Action.RightMonster, "RightMonster", InputActionType.Button),
			new InputAction(RewiredConsts.Action.BuffInfo, "BuffInfo", InputActionType.Button),
			new InputAction(RewiredConsts.Action.Map, "Map", InputActionType.Button)
		};

		internal static InputAction GetAction(string actionName)
		{
			foreach (InputAction a in actions) if (a.name == actionName) return a;
			return null;
		}

		internal static InputAction GetAction(int actionId)
		{
			foreach (InputAction a in actions) if (a.id == actionId) return a;
			return null;
		}

		// The default keyboard map: category "Default", layout "Default".
		internal static ControllerMap DefaultKeyboardMap()
		{
			ControllerMap map = new ControllerMap(ControllerType.Keyboard, "Default", "Default");
			map.Add(RewiredConsts.Action.Confirm, KeyCode.Return, Pole.Positive);
			map.Add(RewiredConsts.Action.Cancel, KeyCode.Escape, Pole.Positive);
			map.Add(RewiredConsts.Action.Cancel, KeyCode.Backspace, Pole.Positive);
			map.Add(RewiredConsts.Action.Jump, KeyCode.Space, Pole.Positive);
			map.Add(RewiredConsts.Action.Interact, KeyCode.E, Pole.Positive);
			map.Add(RewiredConsts.Action.Menu, KeyCode.P, Pole.Positive);
			map.Add(RewiredConsts.Action.Horizontal, KeyCode.RightArrow, Pole.Positive);
			map.Add(RewiredConsts.Action.Horizontal, KeyCode.LeftArrow, Pole.Negative);
			map.Add(RewiredConsts.Action.Vertical, KeyCode.UpArrow, Pole.Positive);
			map.Add(RewiredConsts.Action.Vertical, KeyCode.DownArrow, Pole.Negative);
			map.Add(RewiredConsts.Action.LeftMonster, KeyCode.Q, Pole.Positive);
			map.Add(RewiredConsts.Action.RightMonster, KeyCode.W, Pole.Positive);
			map.Add(RewiredConsts.Action.BuffInfo, KeyCode.LeftShift, Pole.Positive);
			map.Add(RewiredConsts.Action.Map, KeyCode.M, Pole.Positive);
			return map;
		}

		// Starts the input system on first use, and again after the engine was reset. The object that polls the InputMapper is made
		// once a scene exists (before that, a new object would be a prefab, which never updates).
		internal static void Ensure()
		{
			if (playerHelper == null || (updaterMade && updater == null))
			{
				playerHelper = new PlayerHelper();
				InputMapper.ResetDefault();
				updater = null;
				updaterMade = false;
			}
			if (!updaterMade && SceneManager.GetActiveScene().name != null)
			{
				updaterMade = true;
				updater = new GameObject("Rewired Input");
				updater.AddComponent<ReInputUpdater>();
				UnityEngine.Object.DontDestroyOnLoad(updater);
			}
		}

		internal static bool Held(KeyCode key, bool previousFrame)
		{
			if (!previousFrame) return Input.GetKey(key);
			return (Input.GetKey(key) && !Input.GetKeyDown(key)) || Input.GetKeyUp(key);
		}
	}

	// Runs the InputMapper each frame.
	internal sealed class ReInputUpdater : MonoBehaviour
	{
		void Update()
		{
			InputMapper.Default.Poll();
		}
	}

	internal enum InputActionType
	{
		Axis,
		Button
	}

	public sealed class InputAction
	{
		internal readonly int id;
		public readonly string name;
		internal readonly InputActionType type;

		internal InputAction(int id, string name, InputActionType type)
		{
			this.id = id;
			this.name = name;
			this.type = type;
		}
	}
}
