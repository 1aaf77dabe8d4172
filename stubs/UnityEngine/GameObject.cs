// Stand-in for the game engine's GameObject (UnityEngine): components, active state, tag, layer, scene, lookups.
//
// Which scene a new GameObject belongs to: the scene being built (while a registered builder runs), else the active scene, else none.
// An object of no scene is a prefab (an asset): it is never active in the hierarchy, so its components never get Awake/Start/Update,
// and its scene.name is null (Utils.IsPrefab). So the host makes prefabs by creating GameObjects before the first scene is loaded
// (before the first EnginePlayer.Frame that loads one, or after EnginePlayer.Reset); it creates them active (activeSelf true), as
// Instantiate copies the active flag. Only the root's scene counts: children go where their root goes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal SceneData sceneData;
		internal bool activeFlag = true;
		readonly Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool place)
		{
			objectName = name;
			if (place) sceneData = SceneManager.Placement;
			EnginePlayer.objects.Add(this);
			ownTransform = new Transform();
			Attach(ownTransform);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			EnginePlayer.components.Add(c);
		}

		public Transform transform { get { return ownTransform; } }

		public GameObject gameObject { get { return this; } }

		public Scene scene { get { return new Scene(ownTransform.root.go.sceneData); } }

		public bool activeSelf { get { return activeFlag; } }

		// Active along the parent chain, whatever the scene (prefabs too).
		internal bool ActiveChain { get { for (Transform t = ownTransform; t != null; t = t.parentTransform) if (!t.go.activeFlag) return false; return true; } }

		public bool activeInHierarchy
		{
			get { SceneData s = ownTransform.root.go.sceneData; return !destroyed && s != null && s.loaded && ActiveChain; }
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value || destroyed) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			bool now = activeInHierarchy;
			if (!was && now) EnginePlayer.WakeTree(this);
			else if (was && !now) EnginePlayer.SleepTree(this);
		}

		//
		// Components
		//
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("Cannot add a component of type " + type);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in r.types)
					if (GetComponent(need) == null) AddComponent(need);
			Component c = (Component)Activator.CreateInstance(type, true);
			InitSerialized(c);
			Attach(c);
			if (activeInHierarchy) EnginePlayer.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>() { List<T> l = new List<T>(); Collect(this, l, false, true); return l.ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { T[] a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			if (includeInactive || ActiveChain) Collect(this, l, includeInactive, false);
			return l.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> l, bool includeInactive, bool selfOnly)
		{
			foreach (Component c in go.components) if (c is T t) l.Add(t);
			if (selfOnly) return;
			foreach (Transform child in go.ownTransform.children)
				if (includeInactive || child.go.activeFlag) Collect(child.go, l, includeInactive, false);
		}

		//
		// Finding active objects
		//
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in EnginePlayer.objects) if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
	}
}
