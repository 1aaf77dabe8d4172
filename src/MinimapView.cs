/*
 * Shows a Width by Height window of minimap tiles centered on the player. Start builds a fixed
 * grid of reusable MinimapTileView instances. Whenever the player's global cell changes, Update
 * hides every tile and redraws the explored cells of each nearby outdoor MinimapEntry into the
 * grid. Hide and Show slide the panel 150 units right of its starting position and back.
 * UpdateKeys shows the key count for the current map's area.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapView : MonoBehaviour
{
	public tk2dTiledSprite Background;
	public tk2dTiledSprite PlayerDot;
	public tk2dTextMesh KeyAmount;
	public MinimapTileView TilePrefab;
	
	public int Width = 9;
	public int Height = 7;
	public Vector2 TileSize = new Vector2(8, 8);
	
	protected List<MinimapTileView> tiles;
	/// <summary>
	/// This far-off value is never a real position, so the next Update always redraws;
	/// ResetPlayerPosition restores it to force a redraw.
	/// </summary>
	protected Vector2 playerPosition = new Vector2(1000, 1000);
	protected Vector3 initialPosition;
	
	public void ResetPlayerPosition()
	{
		playerPosition = new Vector2(1000, 1000);
	}
	
	//
	// MonoBehaviour implementation
	//
	private void Start()
	{
		initialPosition = transform.localPosition;
		
		// One unit is added each way; the defaults give 9 * 8 + 1 = 73 by 7 * 8 + 1 = 57.
		Background.dimensions = new Vector2(Width * TileSize.x + 1, Height * TileSize.y + 1);
		tiles = new List<MinimapTileView>();
		for (int j = 0; j < Height; ++j)
		{
			for (int i = 0; i < Width; ++i)
			{
				GameObject instance = GameObject.Instantiate(TilePrefab.gameObject);
				MinimapTileView tileView = instance.GetComponent<MinimapTileView>();
				instance.transform.SetParent(transform, false);
				Vector3 tilePosition;
				// Integer division centers the grid; with Width 9, i from 0 to 8 gives offsets -4
				// to 4. Tiles are added row by row, matching GetIndex.
				tilePosition.x = (i - Width / 2) * TileSize.x;
				tilePosition.y = (j - Height / 2) * TileSize.y;
				tilePosition.z = -0.1f;
				instance.transform.localPosition = tilePosition;
				
				tiles.Add(tileView);
			}
		}
		
		ColorTween.StartTween(PlayerDot.gameObject, new Color(0.5f, 0.5f, 0.5f, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0.75f), 1, ColorTween.Type.PulseEndless);
		
		// On the main menu the panel starts already slid out.
		if (GameController.Instance.GameState.State.IsState(GameStateManager.GameStates.MainMenu))
		{
			transform.localPosition = initialPosition + Vector3.right * 150;
		}
	}
	
	public void Hide(bool animate = true)
	{
		if (animate)
			PositionTween.StartTween(gameObject, initialPosition, initialPosition + Vector3.right * 150, 0.2f, PositionTween.Type.Linear);
		else
			transform.localPosition = initialPosition + Vector3.right * 150;
	}
	
	public void Show()
	{
		PositionTween.StartTween(gameObject, initialPosition + Vector3.right * 150, initialPosition, 0.2f, PositionTween.Type.Linear);
	}
	
	/// <summary>
	/// Maps player-relative x and y, from -Width/2 to Width/2, to the row-major list index. For
	/// example, with 9 by 7, (0,0) becomes 3 * 9 + 4 = 31, the center tile.
	/// </summary>
	protected int GetIndex(int x, int y)
	{
		x += Width / 2;
		y += Height / 2;
		return y * Width + x;
	}
	
	private void Update()
	{
		if (GameController.Instance == null)
			return;
		
		MinimapManager manager = PlayerController.Instance.Minimap;
		if (manager.CurrentEntry == null)
			return;
		
		// The player's cell inside the current map plus that map's position gives a global cell.
		Vector2 totalPosition = manager.PlayerPosition + manager.CurrentEntry.Position;
		if (playerPosition != totalPosition)
		{
			playerPosition = totalPosition;
			
			foreach (MinimapTileView tile in tiles)
			{
				tile.gameObject.SetActive(false);
			}
			
			foreach (MinimapEntry entry in manager.Entries)
			{
				// Roughly rejects maps whose bounding box lies outside the window; the checks per
				// cell below do the exact clipping.
				if (entry.Position.x + entry.MapData.Size.x < playerPosition.x - Width / 2
				    || entry.Position.x > playerPosition.x + Width / 2
				    || entry.Position.y + entry.MapData.Size.y < playerPosition.y - Height / 2
				    || entry.Position.y > playerPosition.y + Height / 2	
				)
					continue;
				
				if (entry.MapData.IsIndoor)
					continue;

				for (int j = 0; j < entry.MapData.Size.x; ++j)
				{
					// j walks the map's columns and i its rows; both are turned into
					// player-relative offsets before clipping.
					int x = (int)entry.Position.x + j - (int)playerPosition.x;
					if (x < -Width / 2 || x > Width / 2)
						continue;
					
					for (int i = 0; i < entry.MapData.Size.y; ++i)
					{
						int y = (int)entry.Position.y + i - (int)playerPosition.y;
						if (y < -Height / 2 || y > Height / 2)
							continue;
						
						MinimapTileView view = tiles[GetIndex(x, y)];
						
						// Unexplored cells stay hidden from the reset above.
						if (entry.IsExplored(j, i))
						{
							view.DisplayTile(entry, j, i);
						}
					}
				}
			}
		}
	}
	
	public void UpdateKeys()
	{
		// The scene object tagged MapSettings is looked up on each call.
		MapSettings settings = GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>();
		InventoryItem key = PlayerController.Instance.Inventory.GetKey(settings.MapData.MapArea);
		if (key != null)
			KeyAmount.text = key.Quantity.ToString();
		else
			KeyAmount.text = "0";
	}
}
