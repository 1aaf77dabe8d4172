// Stand-in for Rewired's controllers and maps (Rewired): the keyboard controller, controller maps (bindings of keys to actions,
// saved to and loaded from XML strings), the element maps they hold and the axis ranges a binding can cover.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Joystick
	}

	// Which part of an action's axis a binding or a field covers.
	public enum AxisRange
	{
		Full,
		Positive,
		Negative
	}

	// The direction a key drives its action: a button's keys are Positive.
	public enum Pole
	{
		Positive,
		Negative
	}

	public sealed class Controller
	{
		public readonly ControllerType type;

		internal Controller(ControllerType type) { this.type = type; }
	}

	// One binding: a key that drives an action, in one direction.
	public sealed class ActionElementMap
	{
		static int nextId;

		public readonly int id = nextId++;
		public int actionId { get; internal set; }
		public KeyCode keyCode { get; internal set; }
		public Pole axisContribution { get; internal set; }
		internal ControllerMap controllerMap;

		public string elementIdentifierName { get { return KeyName(keyCode); } }

		internal ActionElementMap(int actionId, KeyCode keyCode, Pole axisContribution)
		{
			this.actionId = actionId;
			this.keyCode = keyCode;
			this.axisContribution = axisContribution;
		}

		// Whether an input field for that range of the action shows this binding: a Full field shows a button's keys, a Positive or
		// Negative field the keys that drive the axis that way.
		public bool ShowInField(AxisRange fieldAxisRange)
		{
			InputAction action = ReInput.GetAction(actionId);
			if (fieldAxisRange == AxisRange.Full) return action != null && action.type == InputActionType.Button;
			return axisContribution == (fieldAxisRange == AxisRange.Positive ? Pole.Positive : Pole.Negative);
		}

		// The key's name as shown to the player: "Return", "Up Arrow", "Left Shift", "A", "1".
		internal static string KeyName(KeyCode key)
		{
			string s = key.ToString();
			if (s.Length == 6 && s.StartsWith("Alpha")) return s.Substring(5);
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (i > 0 && char.IsUpper(s[i]) && char.IsLower(s[i - 1])) b.Append(' ');
				b.Append(s[i]);
			}
			return b.ToString();
		}
	}

	public sealed class ControllerMap
	{
		internal readonly ControllerType controllerType;
		internal readonly string categoryName;
		internal readonly string layoutName;
		internal bool enabled = true;
		readonly List<ActionElementMap> elements = new List<ActionElementMap>();

		internal ControllerMap(ControllerType controllerType, string categoryName, string layoutName)
		{
			this.controllerType = controllerType;
			this.categoryName = categoryName;
			this.layoutName = layoutName;
		}

		internal IList<ActionElementMap> Elements { get { return elements; } }

		internal ActionElementMap Add(int actionId, KeyCode keyCode, Pole axisContribution)
		{
			ActionElementMap map = new ActionElementMap(actionId, keyCode, axisContribution);
			map.controllerMap = this;
			elements.Add(map);
			return map;
		}

		public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName)
		{
			InputAction action = ReInput.GetAction(actionName);
			List<ActionElementMap> found = new List<ActionElementMap>();
			if (action != null) foreach (ActionElementMap m in elements) if (m.actionId == action.id) found.Add(m);
			return found;
		}

		// null when no key is bound to the action.
		public ActionElementMap GetFirstElementMapWithAction(string actionName)
		{
			foreach (ActionElementMap m in ElementMapsWithAction(actionName)) return m;
			return null;
		}

		public ActionElementMap GetElementMap(int elementMapId)
		{
			foreach (ActionElementMap m in elements) if (m.id == elementMapId) return m;
			return null;
		}

		public bool DeleteElementMap(int elementMapId)
		{
			ActionElementMap m = GetElementMap(elementMapId);
			if (m == null) return false;
			elements.Remove(m);
			m.controllerMap = null;
			return true;
		}

		// <KeyboardMap categoryName="Default" layoutName="Default"><ActionElementMap actionName="Confirm" keyCode="Return"
		// axisContribution="Positive" />...</KeyboardMap>
		public string ToXmlString()
		{
			XElement root = new XElement(controllerType + "Map", new XAttribute("categoryName", categoryName), new XAttribute("layoutName", layoutName));
			foreach (ActionElementMap m in elements)
			{
				InputAction action = ReInput.GetAction(m.actionId);
				if (action == null) continue;
				root.Add(new XElement("ActionElementMap", new XAttribute("actionName", action.name), new XAttribute("keyCode", m.keyCode),
					new XAttribute("axisContribution", m.axisContribution)));
			}
			return root.ToString();
		}

		// The map that ToXmlString wrote, for that controller; bindings of unknown actions or keys are left out.
		internal static ControllerMap FromXml(string xml, ControllerType controllerType)
		{
			XElement root = XElement.Parse(xml);
			if (root.Name.LocalName != controllerType + "Map") throw new FormatException("Not a " + controllerType + " map: " + root.Name.LocalName);
			ControllerMap map = new ControllerMap(controllerType, (string)root.Attribute("categoryName") ?? "Default", (string)root.Attribute("layoutName") ?? "Default");
			foreach (XElement e in root.Elements("ActionElementMap"))
			{
				InputAction action = ReInput.GetAction((string)e.Attribute("actionName"));
				KeyCode key;
				Pole pole;
				if (action == null || !Enum.TryParse((string)e.Attribute("keyCode"), out key) || !Enum.IsDefined(typeof(KeyCode), key)) continue;
				if (!Enum.TryParse((string)e.Attribute("axisContribution") ?? "Positive", out pole)) pole = Pole.Positive;
				map.Add(action.id, key, pole);
			}
			return map;
		}
	}
}
