// Stand-in for the game engine's Object (UnityEngine): identity, destroyed objects equal null, Instantiate (deep copy the engine's way), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

#pragma warning disable SYSLIB0050 // the engine's serialization rules read [Serializable] and [NonSerialized]

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal string objectName = string.Empty;
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null && c.go != null ? c.go.name : objectName; }
			set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else objectName = value; }
		}

		public int GetInstanceID() { return id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
			if (an && bn) return true;
			if (an) return b.destroyed;
			if (bn) return a.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return Alive(o); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null)) return false;
			return this == o;
		}

		public override int GetHashCode() { return id; }

		//
		// Destroy, DontDestroyOnLoad, Find
		//
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { if (Alive(obj)) EnginePlayer.QueueDestroy(obj, Time.time + Math.Max(0f, t)); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.go;
			if (!Alive(go) || go.transform.root.go.sceneData == null) return;
			go.transform.root.go.sceneData = SceneManager.dontDestroy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in Find(typeof(T))) found.Add((T)o);
			return found.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type) { return Find(type).ToArray(); }

		// Active GameObjects, or enabled components of active GameObjects, of every loaded scene (DontDestroyOnLoad too), in creation order.
		static List<Object> Find(Type type)
		{
			List<Object> found = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type))
			{
				foreach (GameObject go in EnginePlayer.objects)
					if (go.activeInHierarchy) found.Add(go);
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				foreach (Component c in EnginePlayer.components)
					if (type.IsInstanceOfType(c) && !c.destroyed && c.IsEnabled && c.go.activeInHierarchy) found.Add(c);
			}
			return found;
		}

		//
		// Instantiate
		//
		public static Object Instantiate(Object original) { return Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		static Object Clone(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.go;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy.objectName = original.objectName;
				map[original] = copy;
				CopyFields(original, copy, map);
				if (copy is ScriptableObject) { EnginePlayer.Call(copy, EnginePlayer.Awake); EnginePlayer.Call(copy, EnginePlayer.OnEnable); }
				return copy;
			}
			List<Component> sources = new List<Component>();
			// The copied root keeps the source's name here, while Unity gives the instantiated
			// root its source's name with "(Clone)" appended; children keep their names in both.
			GameObject root = CopyTree(source, map, sources);
			foreach (Component c in sources)
			{
				Component copy = (Component)map[c];
				CopyFields(c, copy, map);
				if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
			}
			Transform t = root.transform;
			root.sceneData = SceneManager.Placement;
			t.position = source.transform.position;
			t.rotation = source.transform.rotation;
			if (root.activeInHierarchy) EnginePlayer.WakeTree(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject go = new GameObject(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeFlag = src.activeFlag;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in src.transform.children)
				CopyTree(child.go, map, sources).transform.Link(go.transform);
			return go;
		}

		// The engine's serialization: public or [SerializeField] instance fields that are not [NonSerialized], static or readonly, of types
		// it serializes. Stand-in types (this assembly) keep their state in private fields, so all of theirs are copied.
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
				&& t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				bool stand = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !Serialized(f.FieldType)) continue;
					if (!stand && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		// The engine's deserialization leaves no serialized string, list, array or serializable class null: a new component or asset
		// starts with empty ones (nested classes up to the engine's depth limit).
		internal static void InitSerialized(object o, int depth = 0)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !Serialized(ft)
						|| typeof(Object).IsAssignableFrom(ft) || ft.IsValueType || f.GetValue(o) != null) continue;
					object v = ft == typeof(string) ? string.Empty : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
						: ft.IsAbstract || ft.IsInterface ? null : Activator.CreateInstance(ft, true);
					if (v == null) continue;
					f.SetValue(o, v);
					if (!ft.IsArray && ft != typeof(string) && !ft.IsGenericType) InitSerialized(v, depth + 1);
				}
		}

		static bool Serialized(Type t)
		{
			// Every value type passes as serialized here, while Unity serializes a custom struct
			// only when it is marked [Serializable].
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			// The recursion here lets arrays of arrays and lists of lists pass as serialized,
			// while Unity does not serialize nested collections at all.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
			return t.IsClass && t.IsSerializable;
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object done;
			if (v is Object) return map.TryGetValue(v, out done) ? done : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.Assembly == typeof(Object).Assembly && t.IsValueType) return v;
			if (t.IsValueType) { CopyFields(v, v, map); return v; }
			if (map.TryGetValue(v, out done)) return done;
			if (t.IsArray)
			{
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map));
				return n;
			}
			if (!Serialized(t)) return v;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			// The copy is registered before its fields are filled, so an object reached twice, or
			// through a cycle, maps to this one copy and shared references survive; Unity
			// serializes plain serializable classes by value, so each reference there ends up with
			// its own copy.
			map[v] = copy;
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
