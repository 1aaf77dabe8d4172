using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Builds map scenes as the engine's map scene files would hold them: a MapSettings object (tag "MapSettings") with the map's
// MapData, a tile map (tag "Tilemap") whose foreground layer holds the solid tiles, ground boxes, edge transitions, doors and the
// things of the map. Positions and sizes are in tiles of 16 units from the map's lower left corner; a map cell is 30x20 tiles
// (480x320 units), as the game's code reckons it.
public static class Maps
{
	public const int Tile = 16;
	public const int CellTilesX = 30;
	public const int CellTilesY = 20;

	// The physics layers: ground blocks the movers (PlayerPhysics.CollisionMask), the player and its follower stand apart, and the
	// things the player touches (interactables, transitions, hazards, wild monsters) answer PlayerController's interact mask.
	public const int GroundLayer = 8;
	public const int PlayerLayer = 9;
	public const int InteractLayer = 10;

	static readonly Dictionary<string, GameObject> areas = new Dictionary<string, GameObject>();
	static readonly List<MapData> maps = new List<MapData>();
	static readonly Dictionary<string, List<Action>> extras = new Dictionary<string, List<Action>>();
	static readonly List<KeyValuePair<Component, string>> unset = new List<KeyValuePair<Component, string>>();
	static tk2dSpriteCollectionData tiles;

	// The map being built.
	public static MapSettings Settings;
	public static tk2dTileMap TileMap;

	// Every registered map, in registration order (BuildWorld puts them into WorldData.Maps).
	public static List<MapData> All { get { return maps; } }

	// Forgets the previous boot's maps (Assets.CreateWorld calls it first).
	public static void Reset()
	{
		areas.Clear();
		maps.Clear();
		extras.Clear();
		tiles = ScriptableObject.CreateInstance<tk2dSpriteCollectionData>();
		tiles.name = "Tiles";
		tiles.spriteDefinitions = new tk2dSpriteDefinition[] { new tk2dSpriteDefinition { name = "ground", colliderType = tk2dSpriteDefinition.ColliderType.Box } };
	}

	// A map area (MapArea prefab): its title (a loca key, shown as is), where its maps sit on the world minimap, its colour. Call it
	// in CreateXxx or RegisterXxxMaps (outside any scene build); the same name gives the same area. An existing MapArea prefab (one
	// that key items name) may be given to stand for the area.
	public static GameObject Area(string name, float minimapX = 0f, float minimapY = 0f, GameObject prefab = null)
	{
		GameObject area;
		if (!areas.TryGetValue(name, out area))
		{
			area = prefab ?? Build.Prefab("Area " + name, typeof(MapArea));
			MapArea mapArea = area.GetComponent<MapArea>();
			if (prefab == null)
				mapArea.Name = name;
			mapArea.MinimapOffset = new Vector2(minimapX, minimapY);
			mapArea.MinimapColor = new Color(0.4f, 0.7f, 0.4f);
			areas[name] = area;
		}
		return area;
	}

	// Registers a map scene (call it in RegisterXxxMaps): its MapData (area, cell position within the area, size in cells, indoor or
	// not) goes into WorldData.Maps, and the scene's builder gets the MapSettings and tile map first, then runs build, then the
	// additions of other parts (AddTo). The player appears at the MapSettings position (Start) on a test start or a respawn.
	public static MapData Register(string sceneName, string area, int cellX, int cellY, int cellsWide, int cellsHigh, bool indoor, Action build)
	{
		MapData data = new MapData();
		data.SceneName = sceneName;
		data.MapArea = Area(area);
		data.Position = new Vector2(cellX, cellY);
		data.Size = new Vector2(cellsWide, cellsHigh);
		data.IsIndoor = indoor;
		data.MapIcons = new List<MapIconData>();
		data.Doors = new List<DoorEntry>();
		maps.RemoveAll(m => m.SceneName == sceneName);
		maps.Add(data);
		SceneManager.RegisterScene(sceneName, () =>
		{
			Begin(data);
			build();
			List<Action> more;
			if (extras.TryGetValue(sceneName, out more))
				foreach (Action add in more)
					add();
			Build.Finish();
			foreach (KeyValuePair<Component, string> field in unset)
				field.Key.GetType().GetField(field.Value).SetValue(field.Key, null);
			unset.Clear();
			Settings = null;
			TileMap = null;
		});
		return data;
	}

	// Another part's things in a registered map (call it in RegisterXxxMaps): build runs inside the map's scene build.
	public static void AddTo(string sceneName, Action build)
	{
		List<Action> more;
		if (!extras.TryGetValue(sceneName, out more))
			extras[sceneName] = more = new List<Action>();
		more.Add(build);
	}

	// A field of a thing in the map that stays empty (the finish of the build gives every empty field a blank part): an optional
	// item, prefab or object that the thing's code tests for null.
	public static void Unset(Component thing, string field)
	{
		unset.Add(new KeyValuePair<Component, string>(thing, field));
	}

	static void Begin(MapData data)
	{
		GameObject settings = Build.Obj("MapSettings");
		settings.tag = "MapSettings";
		Settings = settings.AddComponent<MapSettings>();
		Settings.MapData = data;
		if (GameController.Instance != null)
			Settings.WorldData = GameController.Instance.WorldData;
		Start(2, 2);

		GameObject map = Build.Obj("Tilemap");
		map.tag = "Tilemap";
		TileMap = map.AddComponent<tk2dTileMap>();
		TileMap.width = (int)data.Size.x * CellTilesX;
		TileMap.height = (int)data.Size.y * CellTilesY;
		TileMap.SpriteCollectionInst = tiles;
	}

	// Where the player appears on a test start and after a fall or a hazard: standing (24 units high) on the ground at tile (x, y).
	public static void Start(int x, int y)
	{
		Settings.transform.position = new Vector3(x * Tile + Tile / 2, y * Tile + 12f, 0f);
	}

	// The world position of the centre of a w x h tile area whose lower left tile is (x, y).
	public static Vector3 At(float x, float y, float w = 1f, float h = 1f)
	{
		return new Vector3((x + w / 2f) * Tile, (y + h / 2f) * Tile, 0f);
	}

	// An object over a w x h tile area with a box collider of that size on the given layer.
	public static GameObject Box(string name, float x, float y, float w, float h, int layer, Transform parent = null)
	{
		GameObject go = Build.Obj(name, parent);
		go.transform.position = At(x, y, w, h);
		go.layer = layer;
		go.AddComponent<BoxCollider2D>().size = new Vector2(w * Tile, h * Tile);
		return go;
	}

	// Solid ground (floor, wall, ceiling, platform): a box on the ground layer and solid tiles on the foreground layer.
	public static GameObject Ground(int x, int y, int w, int h)
	{
		GameObject go = Box("Ground", x, y, w, h, GroundLayer);
		int layer = Settings.MapData.MapArea.GetComponent<MapArea>().ForegroundLayer;
		for (int i = x; i < x + w; i++)
			for (int j = y; j < y + h; j++)
				TileMap.SetTile(i, j, layer, 0);
		return go;
	}

	// A floor along the whole map, h tiles thick.
	public static GameObject Floor(int h = 2)
	{
		return Ground(0, 0, TileMap.width, h);
	}

	// A component on an object over a w x h tile area, with a trigger box on the interact layer (chests, doors, levers, hazards...).
	public static T Thing<T>(string name, float x, float y, float w = 1f, float h = 1f) where T : Component
	{
		GameObject go = Box(name, x, y, w, h, InteractLayer);
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		return go.AddComponent<T>();
	}

	// A transition on a map edge: Left/Right run along tiles [from, from+length) of the edge column, Top/Bottom along the edge row.
	// Walking into it loads the outdoor map that holds the neighbouring cell (register that map next to this one).
	public static Transition Edge(EDirection side, int from, int length)
	{
		int right = TileMap.width - 1, top = TileMap.height - 1;
		Transition edge;
		switch (side)
		{
			case EDirection.Left:
				edge = Thing<Transition>("Edge Left", -1, from, 1, length);
				break;
			case EDirection.Right:
				edge = Thing<Transition>("Edge Right", right, from, 1, length);
				break;
			case EDirection.Bottom:
				edge = Thing<Transition>("Edge Bottom", from, 0, length, 1);
				break;
			default:
				edge = Thing<Transition>("Edge Top", from, top + 1, length, 1);
				break;
		}
		// The player arrives 16 units in from a side edge and on a top edge's tile, so a left or top edge's box lies beyond the border.
		// GetDoorDirection reads the edge from the tile the transform stands on, so the transform stands on the edge tile itself.
		BoxCollider2D box = edge.GetComponent<BoxCollider2D>();
		Vector3 centre = edge.transform.position;
		Vector3 onEdge = side == EDirection.Left || side == EDirection.Right ? new Vector3((side == EDirection.Left ? 0 : right) * Tile, centre.y, 0f)
			: new Vector3(centre.x, (side == EDirection.Bottom ? 0 : top) * Tile, 0f);
		edge.transform.position = onEdge;
		box.offset = new Vector2(centre.x - onEdge.x, centre.y - onEdge.y);
		// The minimap draws a door stub on the cell's side.
		Vector2 cell = new Vector2((int)(onEdge.x / (CellTilesX * Tile)), (int)(onEdge.y / (CellTilesY * Tile)));
		if (!Settings.MapData.Doors.Exists(d => d.Position == cell && d.Direction == side))
			Settings.MapData.Doors.Add(new DoorEntry { Position = cell, Direction = side });
		return edge;
	}

	// A building door at tile (x, y) (2 tiles wide, 3 high): "Enter"/"Leave" loads the map of the other kind (indoor/outdoor) that
	// holds the same world cell; the player arrives at that map's door.
	public static DoorTransition Door(int x, int y)
	{
		return Thing<DoorTransition>("Door", x, y, 2, 3);
	}
}
