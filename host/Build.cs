using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Builds what the engine's scenes and prefabs would hold: plain objects with their fields set, blank art.
public static class Build
{
	static readonly List<GameObject> built = new List<GameObject>();

	public static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		built.Add(go);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	public static T Add<T>(Component beside) where T : Component
	{
		return beside.gameObject.GetComponent<T>() ?? beside.gameObject.AddComponent<T>();
	}

	// A prefab: built outside any scene, so it never wakes; Instantiate makes the live copies.
	public static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = Obj(name);
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	// Gives every field that the scene left empty a part of its kind, as a scene's objects would have: art (text, sprites, animators,
	// plain objects; a prefab field stays empty) and the game's views and menus as children, each filled the same way; a field whose kind (a view of the
	// game's) sits on the object or above it points there. Things the world holds (monsters, items, skills, NPCs, interactables, singletons) stay as the scene set
	// them. Runs at the end of each build, before anything wakes.
	public static void Finish()
	{
		for (int i = 0; i < built.Count; i++)
			foreach (Component c in built[i].GetComponents<Component>())
				Fill(c);
		built.Clear();
	}

	static void Fill(Component c)
	{
		for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized || f.IsInitOnly
					|| (f.GetValue(c) as UnityEngine.Object) != null)
					continue;
				object part = Part(f.FieldType, f.Name, c.transform);
				if (part != null)
					f.SetValue(c, part);
			}
	}

	static int Depth(Transform t)
	{
		int depth = 0;
		for (; t != null; t = t.parent)
			depth++;
		return depth;
	}

	static object Part(Type type, string name, Transform parent)
	{
		if (type == typeof(GameObject))
			return name.Contains("Prefab") ? null : Obj(name, parent);
		if (type == typeof(Transform))
			return Obj(name, parent).transform;
		if (type == typeof(AudioClip))
			return AudioClip.Create(name, 44100, 1, 44100, false);
		if (type.Assembly == typeof(GameObject).Assembly && typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(GameObject))
			return typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
		if (type == typeof(tk2dBaseSprite))
			type = typeof(tk2dSprite);
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			return null;
		for (Transform t = type.Assembly == typeof(GameObject).Assembly ? null : parent; t != null; t = t.parent)
		{
			Component above = t.gameObject.GetComponent(type);
			if (above != null)
				return above;
		}
		if (type == typeof(tk2dSpriteAnimator))
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<tk2dSprite>();
			return go.AddComponent<tk2dSpriteAnimator>();
		}
		if (type == typeof(MenuList))
			return List(name, parent);
		if (type == typeof(UIOpeningAnim))
		{
			// A view's opening animation sits on the view itself and opens it.
			UIOpeningAnim anim = parent.gameObject.AddComponent<UIOpeningAnim>();
			anim.RootElement = parent.gameObject;
			return anim;
		}
		if (type == typeof(MenuListItem))
			return Item(name, parent, System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " "));
		if (type.Assembly == typeof(GameObject).Assembly)
			return type == typeof(tk2dTileMap) || type == typeof(tk2dCamera) ? null : Obj(name, parent).AddComponent(type);
		if (typeof(Monster).IsAssignableFrom(type) || typeof(NPC).IsAssignableFrom(type) || typeof(Interactable).IsAssignableFrom(type)
			|| typeof(Referenceable).IsAssignableFrom(type) || typeof(MonsterEncounter).IsAssignableFrom(type) || typeof(ScriptOwner).IsAssignableFrom(type)
			|| type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public) != null || Depth(parent) > 12)
			return null;
		return Obj(name, parent).AddComponent(type);
	}

	// A menu list whose items are plain menu items.
	public static MenuList List(string name, Transform parent, int maxItemsPerList = 5)
	{
		MenuList list = Add<MenuList>(name, parent);
		list.MenuItemPrefab = Assets.MenuItem;
		list.MaxItemsPerList = maxItemsPerList;
		return list;
	}

	public static MenuListItem Item(string name, Transform parent, string text = null)
	{
		MenuListItem item = Add<MenuListItem>(name, parent);
		item.Text = Add<tk2dTextMesh>("Text", item.transform);
		if (text != null)
			item.Text.text = text;
		return item;
	}

	public static List<T> Many<T>(int count, string name, Transform parent) where T : Component
	{
		List<T> list = new List<T>();
		for (int i = 0; i < count; i++)
			list.Add(Add<T>(name + i, parent));
		return list;
	}

	public static TextAsset Text(string name, string text)
	{
		TextAsset asset = new TextAsset(text);
		asset.name = name;
		return asset;
	}
}
