/*
 * Records, for one map, which minimap cells were explored and which interactable IDs were
 * activated. The flags form a row-major array sized width times height of the MapData. The tile
 * view array is rebuilt rather than saved, so InitTileViews has to run after deserialization.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class MinimapEntry
{
    public int EncounterLevel;

    public MapData MapData { get; set; }

    public MapArea MapArea { get { return MapData.MapArea.GetComponent<MapArea>(); } }

    public Vector2 Position { get { return MapArea.MinimapOffset + MapData.Position; } }

    public bool[] Explored { get; protected set; }

    [NonSerialized]
    private MinimapTileView[] minimapTileViews;

    public MinimapTileView[] MinimapTileViews { get { return minimapTileViews; } }

    protected List<int> InteractableActivated;

    public void Init(MapData mapData)
    {
        this.MapData = mapData;
        Explored = new bool[(int)this.MapData.Size.x * (int)this.MapData.Size.y];
        InteractableActivated = new List<int>();
        InitTileViews();
    }

    public void InitTileViews()
    {
        minimapTileViews = new MinimapTileView[(int)this.MapData.Size.x * (int)this.MapData.Size.y];
    }

    public void ValidateExploredData()
    {
        // Grows the flag array when the map is now larger than the saved data, copying old flags
        // by index; a smaller map keeps the longer array.
        if ((int)this.MapData.Size.x * (int)this.MapData.Size.y > Explored.Length)
        {
            var oldExplored = Explored;
            Explored = new bool[(int)this.MapData.Size.x * (int)this.MapData.Size.y];

            for (int i = 0; i < oldExplored.Length; i++) Explored[i] = oldExplored[i];
        }
    }

    public bool IsExplored(int x, int y)
    {
        // Only the upper end is checked; an index past a shorter saved array reads as unexplored.
        if (GetIndex(x, y) >= Explored.Length)
            return false;
        return Explored[GetIndex(x, y)];
    }

    public void SetExplored(Vector2 pos)
    {
        Explored[GetIndex((int)pos.x, (int)pos.y)] = true;
    }

    public void ExploreAll()
    {
        for (int i = 0; i < Explored.Length; i++) Explored[i] = true;
    }

    protected int GetIndex(int x, int y)
    {
        // On a map 4 cells wide, (1, 2) gives 4 * 2 + 1 = 9.
        return (int)MapData.Size.x * y + x;
    }

    public void ActivateInteractable(int ID)
    {
        // A repeated activation logs a warning and keeps the ID listed once.
        if (InteractableActivated.Contains(ID))
        {
            Debug.LogWarning("Tried to activate Interactable of ID that was already activated! " + ID);
            return;
        }

        InteractableActivated.Add(ID);
    }

    public bool IsInteractableActivated(int ID)
    {
        return InteractableActivated.Contains(ID);
    }
}
