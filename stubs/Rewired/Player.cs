// Stand-in for Rewired's Player (Rewired): actions read by name from the keyboard through the player's keyboard maps, its
// controllers and maps, and its save data (the maps, as XML).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public sealed class Player
	{
		public sealed class ControllerHelper
		{
			public sealed class MapHelper
			{
				internal readonly List<ControllerMap> keyboardMaps = new List<ControllerMap>();

				internal MapHelper()
				{
					keyboardMaps.Add(ReInput.DefaultKeyboardMap());
				}

				// null when there is no such map.
				public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
				{
					if (controllerType != ControllerType.Keyboard || controllerId != 0) return null;
					foreach (ControllerMap m in keyboardMaps)
						if (m.categoryName == categoryName && m.layoutName == layoutName) return m;
					return null;
				}

				public ActionElementMap GetFirstElementMapWithAction(Controller controller, string actionName, bool skipDisabledMaps)
				{
					if (controller == null || controller.type != ControllerType.Keyboard) return null;
					foreach (ControllerMap m in keyboardMaps)
					{
						if (skipDisabledMaps && !m.enabled) continue;
						ActionElementMap found = m.GetFirstElementMapWithAction(actionName);
						if (found != null) return found;
					}
					return null;
				}

				// Every keyboard map is user-assignable, so both kinds of call clear them all.
				public void ClearMaps(ControllerType controllerType, bool userAssignableOnly)
				{
					if (controllerType == ControllerType.Keyboard) keyboardMaps.Clear();
				}

				// Adds the maps that ControllerMap.ToXmlString wrote; a string that isn't one is skipped with an error line. Returns how
				// many maps were added.
				public int AddMapsFromXml(ControllerType controllerType, int controllerId, IEnumerable<string> xmlStrings)
				{
					if (controllerType != ControllerType.Keyboard || controllerId != 0 || xmlStrings == null) return 0;
					int added = 0;
					foreach (string xml in xmlStrings)
					{
						try
						{
							ControllerMap map = ControllerMap.FromXml(xml, controllerType);
							keyboardMaps.RemoveAll(m => m.categoryName == map.categoryName && m.layoutName == map.layoutName);
							keyboardMaps.Add(map);
							added++;
						}
						catch (Exception e)
						{
							Debug.LogError("Rewired: could not load a controller map from XML: " + e.Message);
						}
					}
					return added;
				}

				public void LoadDefaultMaps(ControllerType controllerType)
				{
					if (controllerType != ControllerType.Keyboard) return;
					keyboardMaps.Clear();
					keyboardMaps.Add(ReInput.DefaultKeyboardMap());
				}
			}

			internal readonly Controller keyboard = new Controller(ControllerType.Keyboard);
			public readonly MapHelper maps;

			internal ControllerHelper()
			{
				maps = new MapHelper();
			}

			// The keyboard is the only controller, so it is always the last one used.
			public Controller GetLastActiveController() { return keyboard; }

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				return controllerType == ControllerType.Keyboard && controllerId == 0 ? keyboard : null;
			}
		}

		public readonly ControllerHelper controllers = new ControllerHelper();
		readonly HashSet<string> unknownActions = new HashSet<string>();

		internal Player() { }

		// Sum of the keys held on the enabled keyboard maps (+1 or -1 each), clamped to -1..1.
		float Value(string actionName, bool previousFrame)
		{
			InputAction action = ReInput.GetAction(actionName);
			if (action == null)
			{
				if (unknownActions.Add(actionName ?? string.Empty)) Debug.LogError("Rewired: there is no action named '" + actionName + "'.");
				return 0f;
			}
			float value = 0f;
			foreach (ControllerMap map in controllers.maps.keyboardMaps)
			{
				if (!map.enabled) continue;
				foreach (ActionElementMap element in map.Elements)
					if (element.actionId == action.id && ReInput.Held(element.keyCode, previousFrame))
						value += element.axisContribution == Pole.Negative ? -1f : 1f;
			}
			return Math.Max(-1f, Math.Min(1f, value));
		}

		public float GetAxis(string actionName) { return Value(actionName, false); }

		public float GetAxisPrev(string actionName) { return Value(actionName, true); }

		public bool GetButton(string actionName) { return Value(actionName, false) != 0f; }

		public bool GetButtonDown(string actionName) { return Value(actionName, false) != 0f && Value(actionName, true) == 0f; }

		public bool GetButtonUp(string actionName) { return Value(actionName, false) == 0f && Value(actionName, true) != 0f; }

		public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
		{
			List<ControllerMapSaveData> maps = new List<ControllerMapSaveData>();
			foreach (ControllerMap m in controllers.maps.keyboardMaps) maps.Add(new ControllerMapSaveData(m));
			return new PlayerSaveData(maps);
		}
	}

	public sealed class PlayerSaveData
	{
		readonly List<ControllerMapSaveData> maps;

		internal PlayerSaveData(List<ControllerMapSaveData> maps) { this.maps = maps; }

		public IEnumerable<ControllerMapSaveData> AllControllerMapSaveData { get { return maps; } }
	}

	public sealed class ControllerMapSaveData
	{
		public readonly ControllerMap map;

		internal ControllerMapSaveData(ControllerMap map) { this.map = map; }
	}
}
