// Stand-in for Rewired's InputMapper (Rewired): binds the next key pressed to an action in a controller map. Started with a
// Context, it watches the keyboard each frame (keys already held when it started count only once released and pressed again).
// A key already bound elsewhere in the map raises ConflictFoundEvent, whose callback answers Replace (the other bindings of that key
// are removed), Add (kept) or Cancel (nothing is bound and the mapper stops); without a listener the options' default answer holds.
// A binding made raises InputMappedEvent and ends the mapping; a timeout, Cancel or Stop raise StoppedEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	// The binding the mapper is about to make.
	public sealed class ElementAssignmentInfo
	{
		public readonly InputAction action;
		internal readonly KeyCode keyCode;
		internal readonly Pole axisContribution;

		internal ElementAssignmentInfo(InputAction action, KeyCode keyCode, Pole axisContribution)
		{
			this.action = action;
			this.keyCode = keyCode;
			this.axisContribution = axisContribution;
		}
	}

	// A binding that already uses the key.
	public sealed class ElementAssignmentConflictInfo
	{
		public readonly InputAction action;
		public readonly ActionElementMap elementMap;

		internal ElementAssignmentConflictInfo(InputAction action, ActionElementMap elementMap)
		{
			this.action = action;
			this.elementMap = elementMap;
		}
	}

	public sealed class InputMapper
	{
		public enum ConflictResponse
		{
			Cancel,
			Replace,
			Add
		}

		public sealed class Options
		{
			// Seconds without a key press before the mapper gives up; 0 or less waits for ever.
			public float timeout = 5f;
			public bool allowKeyboardKeysWithModifiers = true;
			// Whether Shift or Control alone can be bound.
			public bool allowKeyboardModifierKeyAsPrimary;
			public ConflictResponse defaultActionWhenConflictFound = ConflictResponse.Replace;
			public bool ignoreMouseXAxis;
			public bool ignoreMouseYAxis;
		}

		public sealed class Context
		{
			public string actionName;
			public ControllerMap controllerMap;
			public AxisRange actionRange = AxisRange.Full;
			// The binding to change; null adds a new one.
			public ActionElementMap actionElementMapToReplace;
		}

		public sealed class InputMappedEventData
		{
		}

		public sealed class StoppedEventData
		{
		}

		public sealed class ConflictFoundEventData
		{
			public readonly ElementAssignmentInfo assignment;
			public readonly IList<ElementAssignmentConflictInfo> conflicts;
			public readonly Action<ConflictResponse> responseCallback;

			internal ConflictFoundEventData(ElementAssignmentInfo assignment, IList<ElementAssignmentConflictInfo> conflicts, Action<ConflictResponse> responseCallback)
			{
				this.assignment = assignment;
				this.conflicts = conflicts;
				this.responseCallback = responseCallback;
			}
		}

		static InputMapper defaultMapper;

		public static InputMapper Default
		{
			get
			{
				ReInput.Ensure();
				if (defaultMapper == null) defaultMapper = new InputMapper();
				return defaultMapper;
			}
		}

		internal static void ResetDefault() { defaultMapper = null; }

		public readonly Options options = new Options();

		public event Action<InputMappedEventData> InputMappedEvent;
		public event Action<StoppedEventData> StoppedEvent;
		public event Action<ConflictFoundEventData> ConflictFoundEvent;

		Context context;
		InputAction action;
		float waited;
		readonly HashSet<KeyCode> heldAtStart = new HashSet<KeyCode>();
		// The assignment waiting for the answer to its conflict, if any.
		ElementAssignmentInfo pending;
		List<ElementAssignmentConflictInfo> pendingConflicts;

		bool isRunning { get { return context != null; } }

		// False when the context names no action or no map.
		public bool Start(Context mappingContext)
		{
			if (isRunning) Stop();
			if (mappingContext == null || mappingContext.controllerMap == null) return false;
			InputAction a = ReInput.GetAction(mappingContext.actionName);
			if (a == null) return false;
			context = mappingContext;
			action = a;
			waited = 0f;
			pending = null;
			heldAtStart.Clear();
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
				if (key != KeyCode.None && Input.GetKey(key)) heldAtStart.Add(key);
			return true;
		}

		public void Stop()
		{
			if (!isRunning) return;
			End();
			if (StoppedEvent != null) StoppedEvent(new StoppedEventData());
		}

		void End()
		{
			context = null;
			action = null;
			pending = null;
			pendingConflicts = null;
		}

		internal void Poll()
		{
			if (!isRunning || pending != null) return;
			waited += Time.unscaledDeltaTime;
			heldAtStart.RemoveWhere(k => !Input.GetKey(k));
			KeyCode pressed = KeyCode.None;
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			{
				if (key == KeyCode.None || heldAtStart.Contains(key) || !Input.GetKeyDown(key)) continue;
				if (!options.allowKeyboardModifierKeyAsPrimary && (key == KeyCode.LeftShift || key == KeyCode.LeftControl)) continue;
				pressed = key;
				break;
			}
			if (pressed == KeyCode.None)
			{
				if (options.timeout > 0f && waited >= options.timeout) Stop();
				return;
			}

			ElementAssignmentInfo assignment = new ElementAssignmentInfo(action, pressed, context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive);
			List<ElementAssignmentConflictInfo> conflicts = new List<ElementAssignmentConflictInfo>();
			foreach (ActionElementMap m in context.controllerMap.Elements)
				if (m.keyCode == pressed && m != context.actionElementMapToReplace)
					conflicts.Add(new ElementAssignmentConflictInfo(ReInput.GetAction(m.actionId), m));
			if (conflicts.Count == 0)
			{
				Assign(assignment);
				return;
			}
			pending = assignment;
			pendingConflicts = conflicts;
			if (ConflictFoundEvent != null) ConflictFoundEvent(new ConflictFoundEventData(assignment, conflicts.AsReadOnly(), r => Respond(assignment, r)));
			else Respond(assignment, options.defaultActionWhenConflictFound);
		}

		// Answers count only once, and only for the assignment still waiting.
		void Respond(ElementAssignmentInfo assignment, ConflictResponse response)
		{
			if (pending == null || pending != assignment) return;
			List<ElementAssignmentConflictInfo> conflicts = pendingConflicts;
			pending = null;
			pendingConflicts = null;
			if (response == ConflictResponse.Cancel)
			{
				Stop();
				return;
			}
			if (response == ConflictResponse.Replace)
				foreach (ElementAssignmentConflictInfo c in conflicts) context.controllerMap.DeleteElementMap(c.elementMap.id);
			Assign(assignment);
		}

		void Assign(ElementAssignmentInfo assignment)
		{
			ControllerMap map = context.controllerMap;
			ActionElementMap target = context.actionElementMapToReplace;
			if (target != null && target.controllerMap == map)
			{
				target.actionId = assignment.action.id;
				target.keyCode = assignment.keyCode;
				target.axisContribution = assignment.axisContribution;
			}
			else
			{
				target = map.Add(assignment.action.id, assignment.keyCode, assignment.axisContribution);
			}
			End();
			if (InputMappedEvent != null) InputMappedEvent(new InputMappedEventData());
		}
	}
}
