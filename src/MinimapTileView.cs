/*
 * Draws one cell of a multi-cell map on the minimap. The area color forms the frame, a darker
 * inner fill is inset only along the map's outer edges, and the cell can also show door markers, a
 * teleporter and an icon. posX and posY are the cell's coordinates inside entry.MapData. Views are
 * reused, so every part is reset on each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapTileView : MonoBehaviour
{
	public tk2dTiledSprite Background;
	public tk2dTiledSprite InnerSprite;
	public GameObject Teleporter;
	public tk2dSprite Icon;
	public List<tk2dTiledSprite> Doors;
	
	public void DisplayTile(MinimapEntry entry, int posX, int posY)
	{
		gameObject.SetActive(true);

		// The inner fill starts as the full tile, anchored at its centered offset, and then loses
		// one unit on each side that lies on the map's border. For an 8x8 tile of a single-cell
		// map, this gives a 6x6 fill.
		Vector2 sizeDifference = Background.dimensions;
		Vector3 centerPosition = new Vector3(-sizeDifference.x / 2, -sizeDifference.y / 2, -0.1f);
		
		Teleporter.SetActive(entry.MapData.HasTeleporter && entry.MapData.TeleporterPos.x == posX && entry.MapData.TeleporterPos.y == posY);
		
		if (posX == 0)
		{
			centerPosition.x += 1;
			sizeDifference.x -= 1;
		}
		if (posY == 0)
		{
			centerPosition.y += 1;
			sizeDifference.y -= 1;
		}
		if (posX == entry.MapData.Size.x - 1)
			sizeDifference.x -= 1;
		if (posY == entry.MapData.Size.y - 1)
			sizeDifference.y -= 1;
		
		InnerSprite.transform.localPosition = centerPosition;
		InnerSprite.dimensions = sizeDifference;
		
		foreach (tk2dTiledSprite door in Doors)
		{
			door.gameObject.SetActive(false);
		}
		foreach (DoorEntry door in entry.MapData.Doors)
		{
			if (!door.Invisible && door.Position.x == posX && door.Position.y == posY)
				Doors[(int)door.Direction].gameObject.SetActive(true);
		}
		
		Color faceColor = entry.MapArea.MinimapColor;
		// The inner fill and the doors use half of the area color's RGB at full alpha.
		Color backColor = new Color(faceColor.r * 0.5f, faceColor.g * 0.5f, faceColor.b * 0.5f);
		
		Background.color = faceColor;
		InnerSprite.color = backColor;
		foreach (tk2dTiledSprite door in Doors)
		{
			door.color = backColor;
		}
		
		bool hasIcon = false;
		foreach (MapIconData iconData in entry.MapData.MapIcons)
		{
			// If several icons share a cell, the sprite of the last one wins.
			if (iconData.Offset.x == posX && iconData.Offset.y == posY)
			{
				Icon.color = faceColor;
				Icon.SetSprite(iconData.IconName);
				Icon.gameObject.SetActive(true);
				hasIcon = true;
			}
		}
		if (!hasIcon)
			Icon.gameObject.SetActive(false);
		
		// The tile's depth follows the area's ZOffset.
		transform.localPosition = transform.localPosition.VectorChangeZ(-0.1f + entry.MapArea.ZOffset);
	}
	
	//
	// MonoBehaviour implementation
	//
	private void Start()
	{
	}
	
	private void Update()
	{
	}
}
