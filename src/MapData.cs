using System.Collections.Generic;
using UnityEngine;
using System;

/*
 * This class contains the settings for a map that can be used on scene load
 */
[Serializable]
public class MapData
{
    /// <summary>
    /// The full minimap position adds the MapArea's MinimapOffset.
    /// </summary>
    public Vector2 Position; //offset from MapArea
    public GameObject MapArea;
    public List<MapIconData> MapIcons;
    public bool IsIndoor;

    //These are determined through the WorldData class script
    [ReadOnly]
    public Vector2 Size;
    [ReadOnly]
    public string SceneName;
    [ReadOnly]
    public List<DoorEntry> Doors;
    public bool HasTeleporter;
    [ReadOnly]
    public Vector2 TeleporterPos;

    public Vector2 GetFullPosition()
    {
        return MapArea.GetComponent<MapArea>().MinimapOffset + Position;
    }

    public bool Contains(Vector2 position)
    {
        Vector2 minPos = GetFullPosition();
        // The range is half-open: the low edge is inside and the high edge is outside. For
        // example, Position (0,0) with Size (2,1) holds x 0 to 1.99.
        return position.x >= minPos.x && position.x < minPos.x + Size.x && position.y >= minPos.y && position.y < minPos.y + Size.y;
    }
}

/*
 * This class is a wrapper for a map icon name and offset. Its mostly used for map scene transition teleport entrances and exits.
 */
[Serializable]
public class MapIconData
{
    public string IconName;
    public Vector2 Offset;
}
