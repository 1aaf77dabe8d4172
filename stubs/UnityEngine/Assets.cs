// Stand-in for the game engine's assets (UnityEngine): ScriptableObject, TextAsset and Resources.Load of what the host registered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			InitSerialized(so);
			EnginePlayer.Call(so, EnginePlayer.Awake);
			EnginePlayer.Call(so, EnginePlayer.OnEnable);
			return so;
		}
	}

	public class TextAsset : Object
	{
		[SerializeField]
		string content;

		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text) { content = text; }

		public string text { get { return content; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Not engine API: what Load answers for a path.
		public static void Register(string path, Object asset) { assets[path] = asset; }

		/// <summary>
		/// Unity's Resources.Load reads assets from the project's Resources folders, while this
		/// stub answers only paths given to Register and returns null for any other path.
		/// </summary>
		public static Object Load(string path)
		{
			Object o;
			return assets.TryGetValue(path, out o) && o != null ? o : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		internal static void Clear() { assets.Clear(); }
	}
}
