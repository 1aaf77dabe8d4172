using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Full map of every explored outdoor cell, centred on the player and scrolled with the direction
/// keys. Opened from the ingame menu or directly with the map key.
/// </summary>
public class MapMenu : MonoBehaviour
{
	public enum EOpenType
	{
		IngameMenu,
		Standalone
	}

	public MinimapTileView TilePrefab;
	public GameObject TileRoot;
	public tk2dTiledSprite PlayerDot;
	public tk2dTextMesh AreaName;
	public Vector2 TileSize = new Vector2(8, 8);

	public EOpenType OpenType { get; protected set; }

	public bool IsOpen { get; protected set; }

	// Tile views are kept in the minimap entries and reused on every opening; this list holds all
	// of them so Clear can remove them even after the entries are gone.
	protected List<MinimapTileView> tiles = new List<MinimapTileView>();
	protected Vector2 viewCenter;
	protected Vector2 playerCell;
	protected Vector2 minCell;
	protected Vector2 maxCell;

	private void Start()
	{
		if (PlayerDot != null)
		{
			ColorTween.StartTween(PlayerDot.gameObject, new Color(0.5f, 0.5f, 0.5f, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0.75f), 1, ColorTween.Type.PulseEndless);
		}
		gameObject.SetActive(false);
	}

	public void Open(EOpenType openType)
	{
		OpenType = openType;
		IsOpen = true;
		gameObject.SetActive(true);

		if (openType == EOpenType.Standalone)
		{
			// The cinematic keeps the player still while the map is shown.
			GameStateManager.Instance.StartCinematic(this);
			UIController.Instance.AreaTitle.Hide();
			UIController.Instance.Minimap.Hide(true);
		}
		UIController.Instance.ShadeLayer.Show(gameObject);

		MinimapManager minimap = PlayerController.Instance.Minimap;
		if (minimap.CurrentEntry != null)
		{
			playerCell = minimap.CurrentEntry.Position + minimap.PlayerPosition;
			if (AreaName != null)
			{
				AreaName.text = minimap.CurrentEntry.MapArea.GetName();
			}
		}
		UpdateTiles();
		viewCenter = playerCell;
		UpdateViewPosition();
	}

	public void Close()
	{
		IsOpen = false;
		UIController.Instance.ShadeLayer.Hide(gameObject);
		gameObject.SetActive(false);

		if (OpenType == EOpenType.IngameMenu)
		{
			UIController.Instance.IngameMenu.ReturnFromSubmenu();
		}
		else
		{
			GameStateManager.Instance.EndCinematic(this);
			UIController.Instance.Minimap.Show();
		}
	}

	/// <summary>
	/// Removes every tile view, e.g. when the player data is cleared.
	/// </summary>
	public void Clear()
	{
		foreach (MinimapTileView tile in tiles)
		{
			if (tile != null)
			{
				Destroy(tile.gameObject);
			}
		}
		tiles.Clear();
	}

	private void Update()
	{
		if (!IsOpen)
		{
			return;
		}
		if (InputController.Instance.GetKeyDown(EInputType.Cancel) || InputController.Instance.GetKeyDown(EInputType.Map))
		{
			SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);
			Close();
			return;
		}

		int dx = InputController.Instance.GetHorizontalAxisContinuous();
		int dy = InputController.Instance.GetVerticalAxisContinuous();
		if (dx != 0 || dy != 0)
		{
			// Scrolling stops at the edges of the explored part of the map.
			viewCenter.x = Mathf.Clamp(viewCenter.x + dx, minCell.x, maxCell.x);
			viewCenter.y = Mathf.Clamp(viewCenter.y + dy, minCell.y, maxCell.y);
			UpdateViewPosition();
		}
	}

	protected void UpdateTiles()
	{
		minCell = playerCell;
		maxCell = playerCell;

		foreach (MinimapEntry entry in PlayerController.Instance.Minimap.Entries)
		{
			// Indoor rooms are never drawn, as on the minimap.
			if (entry.MapData.IsIndoor)
			{
				continue;
			}
			int width = (int)entry.MapData.Size.x;
			int height = (int)entry.MapData.Size.y;
			if (entry.MinimapTileViews == null || entry.MinimapTileViews.Length < width * height)
			{
				entry.InitTileViews();
			}

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					if (!entry.IsExplored(x, y))
					{
						continue;
					}

					MinimapTileView view = entry.MinimapTileViews[y * width + x];
					if (view == null)
					{
						GameObject instance = Instantiate(TilePrefab.gameObject);
						instance.transform.SetParent(TileRoot.transform, false);
						view = instance.GetComponent<MinimapTileView>();
						entry.MinimapTileViews[y * width + x] = view;
						tiles.Add(view);
					}

					Vector2 cell = entry.Position + new Vector2(x, y);
					view.transform.localPosition = new Vector3(cell.x * TileSize.x, cell.y * TileSize.y, 0f);
					view.DisplayTile(entry, x, y);

					minCell = new Vector2(Mathf.Min(minCell.x, cell.x), Mathf.Min(minCell.y, cell.y));
					maxCell = new Vector2(Mathf.Max(maxCell.x, cell.x), Mathf.Max(maxCell.y, cell.y));
				}
			}
		}
	}

	protected void UpdateViewPosition()
	{
		Vector3 rootPos = new Vector3(-viewCenter.x * TileSize.x, -viewCenter.y * TileSize.y, TileRoot.transform.localPosition.z);
		TileRoot.transform.localPosition = rootPos;
		if (PlayerDot != null)
		{
			PlayerDot.transform.localPosition = new Vector3(rootPos.x + playerCell.x * TileSize.x, rootPos.y + playerCell.y * TileSize.y, rootPos.z - 0.2f);
		}
	}
}
