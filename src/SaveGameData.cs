/*
 * Root object of a binary save file. PlayerController and ProgressManager fill it in
 * SaveGameManager.SaveGame, and LoadSaveGame reads it back. The four numeric version fields drive
 * the IsVersionOrOlder migrations; when all four are 0, every migration threshold applies.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SaveGameData
{
    // Game Version
    public int GameVersionMajor;
    public int GameVersionMinor;
    public int GameVersionPatch;
    public int GameVersionBuild;
    public string GameVersion = string.Empty; // DEPRECATED

    // Map
    public string CurrentSceneName;

    // Player
    public Vector3 Position;
    public int Direction;
    public bool IsInWater;
    public int Gold;
    public string PlayerName;
    public Vector2 Velocity;
    public PlayerPhysics.CollisionInfo CollisionInfo;

    // Monster
    public int CurrentSpawnLevel;
    public int CurrentSpawnExp;
    public int FamiliarIndex;
    public int ChampionsKilled;

    // Monster army
    public int MonsterArmyRewardsClaimed;
    public int DisplayedMonsterArmyStrength;

    public List<InventoryItem> Inventory = new List<InventoryItem>();
    public List<MonsterSaveGameData> ActiveMonster = new List<MonsterSaveGameData>();
    public List<MonsterSaveGameData> InactiveMonster = new List<MonsterSaveGameData>();
    public int SelectedIndex = -1;
    public List<MinimapEntry> MinimapEntries = new List<MinimapEntry>();
    public List<string> ProgressionBools = new List<string>();
    public Dictionary<string, int> ProgressionInts = new Dictionary<string, int>();
    /// <summary>
    /// Holds ProgressManager's SolvedEncounters, not its RecentEncounters.
    /// </summary>
    public List<EncounterData> RecentEncounters = new List<EncounterData>();
    /// <summary>
    /// Holds ProgressManager's RecentEncounters.
    /// </summary>
    public List<EncounterShiftData> EncountersShiftData = new List<EncounterShiftData>();
    public List<ChampionScore> ChampionScores = new List<ChampionScore>();
    public List<MonsterData> MonsterDatabase = new List<MonsterData>();
    public List<MonsterArmyEntry> MonsterArmy = new List<MonsterArmyEntry>();
}
