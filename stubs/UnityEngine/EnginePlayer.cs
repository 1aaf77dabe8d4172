// Stand-in for the game engine's player loop (UnityEngine). Not engine API: the host drives frames through it. It calls the
// lifecycle methods (found by name, as the engine does), runs Destroy and the scene loads at the end of the frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EnginePlayer
	{
		// Set by Application.Quit.
		public static bool Quit;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		// Above 0 while a scene is built: Awake and OnEnable wait until the whole scene exists.
		internal static int suspend;
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

		internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnDisable = 5, OnDestroy = 6;
		static readonly string[] messages = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
		static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();

		// One frame: input and time advance; Start for components not yet started; Update; LateUpdate; then the due Destroy
		// calls, then the scene loads and unloads asked for, in call order.
		// A development build (Debug.isDebugBuild), as the player is built for testing; kept across Reset.
		public static bool DevelopmentBuild;

		public static void Frame(float step)
		{
			Input.NextFrame();
			Time.Advance(step);
			foreach (Component c in components.ToArray())
				if (c.on && !c.started && !c.destroyed) { c.started = true; Call(c, Start); }
			foreach (Component c in components.ToArray())
				if (c.on && c.started && !c.destroyed) Call(c, Update);
			foreach (Component c in components.ToArray())
				if (c.on && c.started && !c.destroyed) Call(c, LateUpdate);
			tk2dTextMesh.Render();
			ProcessDestroys();
			SceneManager.ProcessPending();
			ProcessDestroys();
			objects.RemoveAll(go => go.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		// Destroys everything (every scene, DontDestroyOnLoad objects and prefabs) and clears scenes, resources, input and time.
		public static void Reset()
		{
			SceneManager.Reset();
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			SceneManager.Clear();
			destroys.Clear();
			objects.Clear();
			components.Clear();
			suspend = 0;
			Resources.Clear();
			Input.Clear();
			Time.Reset();
			Screen.Reset();
			Cursor.visible = true;
			Quit = false;
		}

		//
		// Lifecycle
		//
		internal static void Call(object target, int message)
		{
			MethodInfo m = Lookup(target.GetType())[message];
			if (m == null) return;
			try { m.Invoke(target, null); }
			catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
		}

		static MethodInfo[] Lookup(Type type)
		{
			MethodInfo[] found;
			if (methods.TryGetValue(type, out found)) return found;
			found = new MethodInfo[messages.Length];
			for (int i = 0; i < messages.Length; i++)
				for (Type t = type; found[i] == null && t != null && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
					found[i] = t.GetMethod(messages[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			methods[type] = found;
			return found;
		}

		// Awake once, then OnEnable if enabled, for a component whose object is active in the hierarchy.
		internal static void Wake(Component c)
		{
			if (suspend > 0 || c.destroyed || !c.go.activeInHierarchy) return;
			if (!c.awoken) { c.awoken = true; Call(c, Awake); }
			if (!c.on && c.IsEnabled && !c.destroyed && c.go.activeInHierarchy) { c.on = true; Call(c, OnEnable); }
		}

		internal static void Sleep(Component c)
		{
			if (c.on) { c.on = false; Call(c, OnDisable); }
		}

		internal static void WakeTree(GameObject go)
		{
			if (suspend > 0) return;
			foreach (Component c in go.components.ToArray()) Wake(c);
			foreach (Transform child in go.transform.children.ToArray()) if (child.go.activeFlag) WakeTree(child.go);
		}

		internal static void SleepTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Sleep(c);
			foreach (Transform child in go.transform.children.ToArray()) SleepTree(child.go);
		}

		//
		// Destroy
		//
		internal static void QueueDestroy(Object obj, float due) { destroys.Add(new KeyValuePair<Object, float>(obj, due)); }

		static void ProcessDestroys()
		{
			for (int round = 0; round < 100; round++)
			{
				List<Object> due = new List<Object>();
				destroys.RemoveAll(d => { if (d.Value > Time.time) return false; due.Add(d.Key); return true; });
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				SleepTree(go);
				if (go.transform.parent != null) go.transform.Link(null);
				DestroyTree(go);
			}
			else if (c != null)
			{
				if (c is Transform) return;
				Sleep(c);
				if (c.awoken) Call(c, OnDestroy);
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else
			{
				if (obj is ScriptableObject) { Call(obj, OnDisable); Call(obj, OnDestroy); }
				obj.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) if (c.awoken) Call(c, OnDestroy);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.go);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
		}
	}
}
