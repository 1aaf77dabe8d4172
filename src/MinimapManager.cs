/*
 * Tracks one MinimapEntry per scene, found by scene name, and each frame marks the player's
 * current cell explored while the game state is Exploring. LoadMapData returns the stored entry
 * for a scene or creates one. Entries is created in Start, so any call before Start finds no list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinimapManager : MonoBehaviour
{

    public MinimapEntry CurrentEntry { get; set; }

    public Vector2 PlayerPosition { get; protected set; }

    public List<MinimapEntry> Entries { get; protected set; }

    public MinimapEntry GetMapEntry(string scene)
    {
        foreach(var entry in Entries)
        {
            if (entry.MapData.SceneName == scene)
                return entry;
        }

        return null;
    }

    public MinimapEntry CreateMinimapEntry(MapData data)
    {
        var entry = new MinimapEntry();
        entry.Init(data);
        Entries.Add(entry);
        return entry;
    }

    public void Clear()
    {
        Entries.Clear();
    }

    void Start()
    {
        Entries = new List<MinimapEntry>();
    }

    public void Update()
    {
        UpdatePlayerPosition();
    }

    public void UpdatePlayerPosition()
    {
        if (CurrentEntry != null)
        {
            if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring))
            { 
                Vector2 PlayerTilePos = PlayerController.Instance.transform.position;
                // The world position is divided by 480 and 320, truncated and clamped into the
                // grid; on a map 2 cells wide, x 1000 gives 2, clamped to 1.
                PlayerTilePos.x = Mathf.Clamp((int)(PlayerTilePos.x / 480), 0, CurrentEntry.MapData.Size.x - 1);
                PlayerTilePos.y = Mathf.Clamp((int)(PlayerTilePos.y / 320), 0, CurrentEntry.MapData.Size.y - 1);

                PlayerPosition = PlayerTilePos;
                CurrentEntry.SetExplored(PlayerTilePos);
            }
        }
    }

    public MinimapEntry LoadMapData(MapData data)
    {
        foreach(var entry in Entries)
        {
            if (entry.MapData.SceneName == data.SceneName)
                return entry;
        }

        return CreateMinimapEntry(data);
    }

    #region save/load

    public void SaveGame(SaveGameData saveGameData)
    {
        saveGameData.MinimapEntries.AddRange(Entries);
    }

    public void LoadGame(SaveGameData saveGameData)
    {
        Entries.AddRange(saveGameData.MinimapEntries);
        foreach (var mapEntry in Entries)
        {
            mapEntry.InitTileViews();
            // Replaces the saved MapData with the world's copy for the same scene;
            // ValidateExploredData must follow so it sizes the flags against the current map.
            mapEntry.MapData = GameController.Instance.WorldData.GetMapDataBySceneName(mapEntry.MapData.SceneName);
            mapEntry.ValidateExploredData();
        }
    }
    #endregion
}
