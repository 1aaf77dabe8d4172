// Stand-in for the game engine's keyboard Input (UnityEngine): keys the host presses; each frame sees the state set before it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		LeftShift = 304,
		LeftControl = 306
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> current = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();

		// Not engine API: the host's keyboard. Takes effect at the next EnginePlayer.Frame.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) held.Add(key);
			else held.Remove(key);
		}

		public static bool GetKey(KeyCode key) { return current.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return current.Contains(key) && !previous.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !current.Contains(key) && previous.Contains(key); }

		internal static void NextFrame()
		{
			previous = current;
			current = new HashSet<KeyCode>(held);
		}

		internal static void Clear()
		{
			held.Clear();
			current = new HashSet<KeyCode>();
			previous = new HashSet<KeyCode>();
		}
	}
}
