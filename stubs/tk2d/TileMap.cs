// Stand-in for 2D Toolkit's tile map (tk2dTileMap, tk2dTileMapData, tk2dRuntime.TileMap.ColorChannel): a grid of tile ids per
// layer (-1 for no tile), placed by the map data's tile origin and size, with the per-vertex colour grid the lighting writes.
// Tiles are sprite ids of SpriteCollectionInst. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	// One colour per tile corner: (width + 1) x (height + 1) entries.
	[Serializable]
	public class ColorChannel
	{
		[SerializeField] int width, height;
		[SerializeField] Color[] colors;

		public ColorChannel(int width, int height)
		{
			this.width = width;
			this.height = height;
			colors = new Color[(width + 1) * (height + 1)];
			Clear(Color.white);
		}

		internal bool Fits(int w, int h) { return width == w && height == h; }

		public void Clear(Color color)
		{
			for (int i = 0; i < colors.Length; i++) colors[i] = color;
		}

		// Outside the grid, setting does nothing and getting answers white.
		public void SetColor(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x > width || y > height) return;
			colors[y * (width + 1) + x] = color;
		}

		public Color GetColor(int x, int y)
		{
			if (x < 0 || y < 0 || x > width || y > height) return Color.white;
			return colors[y * (width + 1) + x];
		}
	}
}

[Serializable]
public class tk2dTileMapData
{
	// Local position of the lower left corner of tile (0, 0), and the size of a tile in world units.
	public Vector3 tileOrigin = Vector3.zero;
	public Vector3 tileSize = new Vector3(16f, 16f, 0f);
}

public class tk2dTileMap : MonoBehaviour
{
	public tk2dTileMapData data = new tk2dTileMapData();
	public int width = 128;
	public int height = 128;
	[SerializeField] tk2dSpriteCollectionData spriteCollection;
	[SerializeField] tk2dRuntime.TileMap.ColorChannel colorChannel;
	// Per layer, width * height tile ids, row by row from the bottom.
	[SerializeField] List<int[]> layers = new List<int[]>();

	public tk2dSpriteCollectionData SpriteCollectionInst
	{
		get { return spriteCollection; }
		set { spriteCollection = value; }
	}

	public tk2dRuntime.TileMap.ColorChannel ColorChannel
	{
		get
		{
			if (colorChannel == null || !colorChannel.Fits(width, height)) colorChannel = new tk2dRuntime.TileMap.ColorChannel(width, height);
			return colorChannel;
		}
	}

	// Tile coordinates of a world position (the map is not rotated or scaled); false when outside the map.
	bool GetTileAtPosition(Vector3 position, out int x, out int y)
	{
		Vector3 local = position - transform.position - data.tileOrigin;
		x = (int)Math.Floor(local.x / data.tileSize.x);
		y = (int)Math.Floor(local.y / data.tileSize.y);
		return x >= 0 && y >= 0 && x < width && y < height;
	}

	// -1 when there is no tile there on that layer.
	public int GetTileIdAtPosition(Vector3 position, int layer)
	{
		int x, y;
		if (!GetTileAtPosition(position, out x, out y)) return -1;
		return GetTile(x, y, layer);
	}

	internal int GetTile(int x, int y, int layer)
	{
		if (layer < 0 || layer >= layers.Count || x < 0 || y < 0 || x >= width || y >= height) return -1;
		int[] tiles = layers[layer];
		return tiles.Length == width * height ? tiles[y * width + x] : -1;
	}

	public void SetTile(int x, int y, int layer, int tile)
	{
		if (layer < 0 || x < 0 || y < 0 || x >= width || y >= height) return;
		while (layers.Count <= layer) layers.Add(Empty());
		if (layers[layer].Length != width * height) layers[layer] = Empty();
		layers[layer][y * width + x] = tile;
	}

	// Commits tile and colour changes to the meshes; there are none to build here.
	public void Build()
	{
	}

	int[] Empty()
	{
		int[] tiles = new int[width * height];
		for (int i = 0; i < tiles.Length; i++) tiles[i] = -1;
		return tiles;
	}
}
