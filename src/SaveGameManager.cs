/*
 * Writes and reads save slots with a BinaryFormatter whose surrogates store items, monsters and
 * maps as IDs or scene names. Options are stored as XML, plus one XML file per input map. SaveGame
 * builds a SaveGameData for PlayerController and ProgressManager to fill. LoadSaveGame feeds one
 * back into both, loads its scene additively and runs version migrations on the loaded state. The
 * save and options methods log exceptions instead of throwing them.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveGameManager : MonoBehaviour
{
    /// <summary>
    /// Champion monsters that FillChampionScores records as defeated for old saves.
    /// </summary>
    public Monster Minitaur;
    public Monster MechGolem;
    public Monster Monk;
    public Monster Specter;
    /// <summary>
    /// Lines of the form SceneName-score, parsed by SetupEncounterLevels.
    /// </summary>
    public TextAsset EncounterData;

    /// <summary>
    /// Zero-based; the file name uses slot + 1, so slot 0 writes Savegame1.dat.
    /// </summary>
    public int SaveGameSlot { get; set; }

    /// <summary>
    /// Set only while LoadSaveGame runs, and null again once it returns.
    /// </summary>
    public SaveGameData CurrentlyLoadedData { get; set; }

    public static SaveGameManager Instance
    {
        get { return GameController.Instance.SaveGameManager; }
    }

    /// <summary>
    /// Does nothing outside story mode. The inner catch logs any exception raised while filling or
    /// serializing the data, so the stream is still closed afterwards.
    /// </summary>
    public void SaveGame()
    {
        if (!GameController.Instance.IsStoryMode)
            return;

        BinaryFormatter bf = CreateBinaryFormatter();

        try
        {
            string path = GetSavegamePath("Savegame" + (SaveGameSlot + 1) + ".dat");
            // Creates the save folder on first use.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            FileStream file = File.Create(path);

            if (file != null)
            {
                try
                {
                    SaveGameData saveGameData = new SaveGameData();
                    saveGameData.CurrentSceneName = GameController.Instance.CurrentSceneName;
                    saveGameData.GameVersionMajor = GameController.GameVersionMajor;
                    saveGameData.GameVersionMinor = GameController.GameVersionMinor;
                    saveGameData.GameVersionPatch = GameController.GameVersionPatch;
                    saveGameData.GameVersionBuild = GameController.GameVersionBuild;

                    // Player data goes in first, then progress data; both append into the same
                    // fresh object.
                    PlayerController.Instance.SaveGame(saveGameData);
                    GameController.Instance.ProgressManager.SaveGame(saveGameData);
                    bf.Serialize(file, saveGameData);
                }
                catch (Exception ex)
                {
                    Debug.Log("InitSavegames exception: " + ex);
                }
                file.Close();
            }
        }
        catch (Exception ex)
        {
            Debug.Log("InitSavegames exception: " + ex);
        }
    }

    /// <summary>
    /// Writes the options as Settings.xml, then each of player 0's Rewired controller maps as
    /// Input1.xml, Input2.xml and so on, in enumeration order. LoadOptions reads them back using
    /// the same numbering.
    /// </summary>
    public void SaveOptions()
    {
        XmlSerializer xml = new XmlSerializer(typeof(OptionsSaveGameData));
        try
        {
            string path = GetSavegamePath("Settings.xml");
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                Directory.CreateDirectory(Path.GetDirectoryName(path));

            using (FileStream file = new FileStream(path, FileMode.Create))
                xml.Serialize(file,    GameController.Instance.OptionsManager.OptionsData);


            PlayerSaveData inputData = ReInput.players.GetPlayer(0).GetSaveData(true);
            int index = 1;
            foreach (ControllerMapSaveData map in inputData.AllControllerMapSaveData)
            {
                File.WriteAllText(GetSavegamePath("Input" + index + ".xml"), map.map.ToXmlString());
                index++;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Saving Options exception: " + ex);
        }
    }

    /// <summary>
    /// Loads input maps first, reading Input1.xml, Input2.xml and onward until the first missing
    /// number. It returns true only when Settings.xml exists and deserializes to
    /// OptionsSaveGameData. A missing file or any exception gives false, while input maps already
    /// applied stay in effect.
    /// </summary>
    public bool LoadOptions()
    {
        XmlSerializer xml = new XmlSerializer(typeof(OptionsSaveGameData));

        try
        {
            List<string> inputXmlData = new List<string>();

            int index = 1;
            string path = GetSavegamePath("Input" + index + ".xml");
            while (File.Exists(path))
            {
                inputXmlData.Add(File.ReadAllText(path));
                index++;
                path = GetSavegamePath("Input" + index + ".xml");
            }

            if (inputXmlData.Count > 0)
            {
                // Clearing first makes the stored files replace player 0's keyboard maps rather
                // than add to them.
                ReInput.players.GetPlayer(0).controllers.maps.ClearMaps(ControllerType.Keyboard, true);
                ReInput.players.GetPlayer(0).controllers.maps.AddMapsFromXml(ControllerType.Keyboard, 0, inputXmlData);
            }

            path = GetSavegamePath("Settings.xml");
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                return false;

            if (!File.Exists(path))
                return false;

            using (FileStream file = new FileStream(path, FileMode.Open))
            {
                OptionsSaveGameData result = xml.Deserialize(file) as OptionsSaveGameData;

                if (result != null)
                {
                    GameController.Instance.OptionsManager.OptionsData = result;
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Loading Options exception: " + ex);
        }

        return false;
    }

    /// <summary>
    /// Combines the Documents folder with a fixed game subfolder and the file name.
    /// </summary>
    public string GetSavegamePath(string fileName)
    {
        string folderName = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        return Path.Combine(folderName, "My Games\\Monster Sanctuary\\" + fileName);
    }

    /// <summary>
    /// Restores a slot. Both ProgressManager and PlayerController are filled before the scene load
    /// and the migrations below, which read monsters and progress flags.
    /// </summary>
    public void LoadSaveGame(SaveGameData saveData, int saveGameSlot)
    {
        CurrentlyLoadedData = saveData;
        GameController.Instance.IsStoryMode = true;
        GameController.Instance.ClearPlayerData(false);
        SaveGameSlot = saveGameSlot;
        GameController.Instance.ChangeType = GameController.SceneChangeType.LoadGame;

        ProgressManager.Instance.LoadGame(saveData);
        PlayerController.Instance.LoadGame(saveData);

        UIController.Instance.Minimap.ResetPlayerPosition();

        GameController.Instance.CurrentSceneName = saveData.CurrentSceneName;
        // Loaded additively, so scenes already open stay loaded.
        SceneManager.LoadScene(GameController.Instance.CurrentSceneName, LoadSceneMode.Additive);

        // Every loaded save gets the intro flag, and the journal flag once the Minitaur champion
        // flag is set.
        ProgressManager.Instance.SetBool("FinishedIntro");
        if (ProgressManager.Instance.GetBool("MinitaurChampionDefeated"))
            ProgressManager.Instance.SetBool("enableMonsterJournal");

        SetupEncounterLevels();

        if (IsVersionOrOlder(saveData, 0, 4, 0, 19))
        {
            foreach (Monster monster in PlayerController.Instance.Monsters.Active)
            {
                // Compares the name of the base monster fetched by ID, so a renamed monster still
                // counts.
                if (GameController.Instance.WorldData.GetReferenceable(monster.ID).GetComponent<Monster>().Name == "Ninki Nanka")
                    ProgressManager.Instance.SetBool("EvolvedNinkiNanka");
            }

            foreach (Monster monster in PlayerController.Instance.Monsters.Inactive)
            {
                if (GameController.Instance.WorldData.GetReferenceable(monster.ID).GetComponent<Monster>().Name == "Ninki Nanka")
                    ProgressManager.Instance.SetBool("EvolvedNinkiNanka");
            }
        }

        if (IsVersionOrOlder(saveData, 0, 4, 0, 13))
        {
            // Discards all stored encounter shift records.
            ProgressManager.Instance.RecentEncounters.Clear();
        }

        if (IsVersionOrOlder(saveData, 0, 4, 0, 2))
        {
            foreach (Monster monster in PlayerController.Instance.Monsters.Active)
                DeterminMonsterCustomName(monster);

            foreach (Monster monster in PlayerController.Instance.Monsters.Inactive)
                DeterminMonsterCustomName(monster);
        }

        if (IsVersionOrOlder(saveData, 0, 2, 3, 0))
        {
            ProgressManager.Instance.SetBool("TriggerOnce491");
            ProgressManager.Instance.SetBool("StartFamiliarChoice");
            ProgressManager.Instance.SetBool("FamiliarChoiceCompleted");
        }

        if (IsVersionOrOlder(saveData, 0, 0, 1, 0))
            FillChampionScores();

        if (IsVersionOrOlder(saveData, 0, 0, 5, 0))
        {
            // Keeps only the first ten army entries.
            if (ProgressManager.Instance.MonsterArmy.Count > 10)
                ProgressManager.Instance.MonsterArmy.RemoveRange(10, ProgressManager.Instance.MonsterArmy.Count - 10);
        }

        CurrentlyLoadedData = null;
    }

    /// <summary>
    /// A monster has a custom name when its name differs from the name of the base monster with the
    /// same ID.
    /// </summary>
    protected void DeterminMonsterCustomName(Monster monster)
    {
        monster.CustomName = monster.Name != GameController.Instance.WorldData.GetReferenceable(monster.ID).GetComponent<Monster>().Name;
    }

    /// <summary>
    /// Runs only when the spawn level is 0: it starts at level 6 with 0 exp. Each minimap entry
    /// without an encounter level is matched to the line whose text before the first '-' equals its
    /// scene name. The entry takes the current spawn level, and only then is the number after the
    /// '-' added as spawn exp, so it can affect only later entries. Example: "SceneA-40" gives
    /// scene SceneA and score 40. Every line must contain a '-' followed by an integer.
    /// </summary>
    protected void SetupEncounterLevels()
    {
        if (PlayerController.Instance.CurrentSpawnLevel == 0)
        {
            PlayerController.Instance.CurrentSpawnLevel = 6;
            PlayerController.Instance.CurrentSpawnExp = 0;

            string[] areas = EncounterData.text.Split('\n');

            foreach (MinimapEntry entry in PlayerController.Instance.Minimap.Entries)
            {
                if (entry.EncounterLevel == 0)
                {
                    foreach (string area in areas)
                    {
                        string sceneName = area.Substring(0, area.IndexOf('-'));
                        if (sceneName == entry.MapData.SceneName)
                        {
                            int score = int.Parse(area.Substring(area.IndexOf('-') + 1));

                            entry.EncounterLevel = PlayerController.Instance.CurrentSpawnLevel;
                            PlayerController.Instance.AddSpawnExp(score);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the monster database, then records champions implied by progress flags with score 1.
    /// Minitaur and Monk are recorded when MinitaurChampion is set, which also sets
    /// MinitaurChampionDefeated. MechGolem is recorded when VisitedOldBuran is set.
    /// </summary>
    public void FillChampionScores()
    {
        ProgressManager.Instance.MonsterDatabase.Clear();

        if (ProgressManager.Instance.GetBool("MinitaurChampion"))
        {
            ProgressManager.Instance.ChampionKilled(Minitaur, 1);
            ProgressManager.Instance.ChampionKilled(Monk, 1);
            ProgressManager.Instance.SetBool("MinitaurChampionDefeated");
        }
        if (ProgressManager.Instance.GetBool("VisitedOldBuran"))
        {
            ProgressManager.Instance.ChampionKilled(MechGolem, 1);
        }
    }

    public bool IsVersionOrOlder(SaveGameData data, int major, int minor, int patch, int build)
    {
        if (data.GameVersionMajor > major)
            return false;

        if (data.GameVersionMajor == major)
        {
            if (data.GameVersionMinor > minor)
                return false;

            if (data.GameVersionMinor == minor)
            {
                if (data.GameVersionPatch > patch)
                    return false;

                if (data.GameVersionPatch == patch)
                {
                    if (data.GameVersionBuild > build)
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Builds the formatter used for save files. Vector2 and Vector3 get their own surrogates.
    /// Every item, equipment and monster type is written as its Referenceable ID, and MapData as
    /// its scene name; both are resolved against the current WorldData on load. SurrogateSelector
    /// matches the exact runtime type, so each concrete type is registered separately and a new
    /// type needs its own entry.
    /// </summary>
    public BinaryFormatter CreateBinaryFormatter()
    {
        BinaryFormatter bf = new BinaryFormatter();

        SurrogateSelector surrogateSelector = new SurrogateSelector();
        Vector3SerializationSurrogate vector3Surrogate = new Vector3SerializationSurrogate();
        Vector2SerializationSurrogate vector2Surrogate = new Vector2SerializationSurrogate();
        ReferenceableSerializationSurrogate reference = new ReferenceableSerializationSurrogate();
        MapDataSerializationSurrogate mapData = new MapDataSerializationSurrogate();

        // Both surrogates look objects up in WorldData, so it must be assigned before any
        // deserialization.
        reference.WorldData = GameController.Instance.WorldData;
        mapData.WorldData = GameController.Instance.WorldData;

        surrogateSelector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), vector3Surrogate);
        surrogateSelector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), vector2Surrogate);
        surrogateSelector.AddSurrogate(typeof(CombatConsumable), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(Equipment), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(EquipmentAddBuff), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(EquipmentShield), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(KeyItem), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(Consumable), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(Egg), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(UniqueItem), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(CraftMaterial), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(Food), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(SkillResetter), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(LootBox), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(CrystalShard), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(Catalyst), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(SkillPotion), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(LevelBadge), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(ShiftStone), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(MonsterBell), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(Monster), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(BaseItem), new StreamingContext(StreamingContextStates.All), reference);
        surrogateSelector.AddSurrogate(typeof(MapData), new StreamingContext(StreamingContextStates.All), mapData);

        bf.SurrogateSelector = surrogateSelector;
        return bf;
    }
}
