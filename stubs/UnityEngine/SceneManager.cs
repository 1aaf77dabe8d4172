// Stand-in for the game engine's scene management (UnityEngine.SceneManagement): scenes built by registered builders, loaded and
// unloaded at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	internal sealed class SceneData
	{
		public string name;
		public bool loaded;
		public SceneData(string name, bool loaded) { this.name = name; this.loaded = loaded; }
	}

	public struct Scene
	{
		internal readonly SceneData data;

		internal Scene(SceneData data) { this.data = data; }

		public string name { get { return data?.name; } }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<SceneData> scenes = new List<SceneData>();
		static readonly List<KeyValuePair<string, LoadSceneMode?>> pending = new List<KeyValuePair<string, LoadSceneMode?>>();
		internal static SceneData dontDestroy = new SceneData("DontDestroyOnLoad", true);
		static SceneData active, building;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		// Not engine API: the host registers what creates each scene's objects.
		public static void RegisterScene(string name, Action build) { builders[name] = build; }

		// Where a new GameObject goes (see GameObject.cs).
		internal static SceneData Placement { get { return building ?? active; } }

		public static Scene GetActiveScene() { return new Scene(active); }

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.data == null || !scene.data.loaded || scene.data == dontDestroy) return false;
			active = scene.data;
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData s in scenes) if (s.name == name) return new Scene(s);
			return new Scene(null);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Check(sceneName);
			pending.Add(new KeyValuePair<string, LoadSceneMode?>(sceneName, mode));
		}

		public static void UnloadSceneAsync(string sceneName)
		{
			Check(sceneName);
			pending.Add(new KeyValuePair<string, LoadSceneMode?>(sceneName, null));
		}

		static void Check(string sceneName)
		{
			// An unregistered name throws here at the call, while Unity only logs an error for a
			// scene it cannot load and goes on.
			if (sceneName == null || !builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
		}

		// End of frame: the loads and unloads asked for so far, in call order.
		internal static void ProcessPending()
		{
			KeyValuePair<string, LoadSceneMode?>[] ops = pending.ToArray();
			pending.Clear();
			foreach (KeyValuePair<string, LoadSceneMode?> op in ops)
			{
				// The last loaded scene is unloaded here like any other, while Unity refuses to
				// unload the last loaded scene.
				if (op.Value == null) { SceneData s = scenes.Find(x => x.name == op.Key); if (s != null) Unload(s); }
				else Load(op.Key, op.Value.Value);
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) foreach (SceneData s in scenes.ToArray()) Unload(s);
			SceneData scene = new SceneData(name, true);
			scenes.Add(scene);
			if (mode == LoadSceneMode.Single || active == null) active = scene;
			building = scene;
			EnginePlayer.suspend++;
			try { builders[name](); }
			catch (Exception e) { Console.Error.WriteLine(e); }
			finally { EnginePlayer.suspend--; building = null; }
			Time.LevelLoaded();
			foreach (GameObject go in EnginePlayer.objects.ToArray()) if (go.transform.parent == null && go.activeInHierarchy) EnginePlayer.WakeTree(go);
			if (sceneLoaded != null)
				foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
				{
					try { handler(new Scene(scene), mode); }
					catch (Exception e) { Console.Error.WriteLine(e); }
				}
		}

		static void Unload(SceneData scene)
		{
			foreach (GameObject go in EnginePlayer.objects.ToArray()) if (go.transform.parent == null && go.sceneData == scene) EnginePlayer.DestroyNow(go);
			scene.loaded = false;
			scenes.Remove(scene);
			if (active == scene) active = scenes.Count > 0 ? scenes[0] : null;
		}

		// For EnginePlayer.Reset: every scene and DontDestroyOnLoad object destroyed; then Clear drops builders and handlers.
		internal static void Reset()
		{
			pending.Clear();
			foreach (SceneData s in scenes.ToArray()) Unload(s);
			foreach (GameObject go in EnginePlayer.objects.ToArray()) if (go.transform.parent == null && go.sceneData == dontDestroy) EnginePlayer.DestroyNow(go);
		}

		internal static void Clear()
		{
			pending.Clear();
			builders.Clear();
			sceneLoaded = null;
			active = null;
		}
	}
}
