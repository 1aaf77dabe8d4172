/*
 * Boots the game and drives additive scene changes from a GameObject that persists across loads.
 * When MainScene starts, Start loads one level additively: the scene stored in CameFromScene, or a
 * fixed stronghold with a test roster. A scene change runs in two steps. StartSceneChange stores
 * the target and origin, then puts GameStateManager into PreparingChangeScene; when that state
 * times out, GameStateManager calls ChangeScene, which clears the per-scene lists, unloads the
 * current scene and loads the target. OnSceneLoaded then uses ChangeType and the stored fields to
 * place the player, refresh the minimap, save and return to Exploring.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Rewired;

//Controls the States of the game
public class GameController : MonoBehaviour
{
    /// <summary>
    /// OnSceneLoaded picks its setup branch from this value; Undefined and ToMainMenu have no
    /// branch there and only reach the final MainMenu check.
    /// </summary>
    public enum SceneChangeType
    {
        Undefined,
        ToStartScene,
        ToTestStartScene,
        Transition,
        Teleport,
        ScriptedSceneChange,
        LoadGame,
        ToMainMenu,
        DoorTransition
    }

    public static int GameVersionMajor;
    public static int GameVersionMinor = 4;
    public static int GameVersionPatch = 0;
    public static int GameVersionBuild = 21;
    public static bool IsTestVersion = false;
    public static bool DisableAudio = false;
    public static bool EnableCheats = false;
    public static int LevelCap = 25;

    ////////////////////
    //Test Stuff
    public List<GameObject> PlayerMonsterTestEquipment;
    /// <summary>
    /// AddPlayerTestMonsters sets every test monster to this level.
    /// </summary>
    public int PlayerTestLevel=10;
    public List<GameObject> CheatItems;

    /// <summary>
    /// Assigned in Awake; the static Instance properties of GameStateManager, OptionsManager and
    /// Prefabs all read through it, so they fail until this is set.
    /// </summary>
    public static GameController Instance { get; set; }
    /// <summary>
    /// Scene to load when MainScene starts. MapSettings.Start sets it when a level runs without a
    /// GameController, and OnSceneLoaded sets it to "MainMenu"; null means MainScene was started
    /// directly.
    /// </summary>
    public static string CameFromScene { get; set; }

    public GameObject PlayerStartMonster;
    public List<GameObject> MonsterJournalList;
    public CameraController Camera;
    public AudioController Audio;
    public SFXController SFX;
    public Prefabs Prefabs;

    public ProgressManager ProgressManager;
    public WorldData WorldData;
    public ScriptOwner GlobalScript;
    public SaveGameManager SaveGameManager;
    public InputManager InputManager;


    public GameObject KeeperBattleEncounterData;

    /// <summary>
    /// Layers checked after a LoadGame to find out whether the player stands inside an
    /// AfterLoadRespawner or a MoveableObstacle.
    /// </summary>
    public LayerMask RespawnerAfterLoadMask;

    public OptionsManager OptionsManager;

    public CombatController Combat { get; private set; }
    public GameStateManager GameState { get; private set; }
    /// <summary>
    /// Emptied by UnloadCurrentScene; on a Transition load, OnSceneLoaded searches it for the entry
    /// nearest originPosition.
    /// </summary>
    public List<Transition> Transions { get; private set; }
    /// <summary>
    /// Must be set before a DoorTransition load, because OnSceneLoaded calls AppearAfterSceneChange
    /// on it directly.
    /// </summary>
    public DoorTransition DoorTransion { get; set; }
    public List<Door> Doors { get; private set; }
    public List<Torch> Torches { get; private set; }
    public List<LightAffectedObject> LightAffectedObjects { get; private set; }
    public List<ScriptOwner> ScriptOwners { get; private set; }
    public InputController InputController { get; private set; }
    /// <summary>
    /// UnloadCurrentScene destroys the GameObject of every monster in this list.
    /// </summary>
    public List<Monster> EnemiesSpawned { get; set; }
    public string CurrentSceneName { get; set; }
    public bool IsStoryMode { get; set; }

    /// <summary>
    /// StartSceneChange fills these four fields and the load consumes them later: targetScene in
    /// ChangeScene, originPosition in the Transition branch, and taggedObject and
    /// activatePlayerAfterTeleport in the ScriptedSceneChange branch.
    /// </summary>
    protected string targetScene = string.Empty;
    protected string taggedObject = string.Empty;
    protected bool activatePlayerAfterTeleport;
    protected Vector2 originPosition;
    public SceneChangeType ChangeType { get; set; }

    public bool ShowedEAIntro { get; set; }


    /// <summary>
    /// Looks up CombatController, GameStateManager and InputController on the same GameObject, and
    /// subscribes OnSceneLoaded so that every additive load triggers scene setup.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        EnemiesSpawned = new List<Monster>();
        Combat = GetComponent<CombatController>();
        GameState = GetComponent<GameStateManager>();
        InputController = GetComponent<InputController>();
        Transions = new List<Transition>();
        Doors = new List<Door>();
        ScriptOwners = new List<ScriptOwner>();
        Torches = new List<Torch>();
        LightAffectedObjects = new List<LightAffectedObject>();
        SceneManager.sceneLoaded += OnSceneLoaded;
        WorldData.BuildReferenceablesCache();
        Debug.Log("Graphics Device: " + SystemInfo.graphicsDeviceName);
    }

    private void Start()
    {
        // Keeps the controller and its lists alive when a single-mode LoadScene replaces the
        // scenes.
        DontDestroyOnLoad(gameObject);
        Cursor.visible = false;

        //Load the keeper stronghold if someone presses play in the Main
        if (SceneManager.GetActiveScene().name == "MainScene")
        {
            // Three cases: null loads the test stronghold with test setup; "MainMenu" loads the
            // menu additively without test setup and leaves ChangeType unchanged; any other level
            // gets test setup and is loaded again.
            if (CameFromScene != null)
            {
                if (CameFromScene != "MainMenu")
                {
                    ChangeType = SceneChangeType.ToTestStartScene;
                    InitPlayerTestSetup();
                }

                //Make sure the game know in which scene we are in at the beginning
                CurrentSceneName = CameFromScene;

                SceneManager.LoadScene(CameFromScene, LoadSceneMode.Additive);
            }
            else
            {
                ChangeType = SceneChangeType.ToTestStartScene;
                CurrentSceneName = "KeeperStronghold_Smith";

                SceneManager.LoadScene(CurrentSceneName, LoadSceneMode.Additive);

                // Runs before the level finishes loading, because LoadScene completes on the next
                // frame, so the roster exists by the time OnSceneLoaded runs.
                InitPlayerTestSetup();
            }
        }
    }

    /// <summary>
    /// Starts a story-mode game. ChangeType ToStartScene makes OnSceneLoaded place the player and
    /// then deactivate it.
    /// </summary>
    public void LoadStartingArea()
    {
        IsStoryMode = true;
        InitPlayerStartSetup();

        ChangeType = SceneChangeType.ToStartScene;
        CurrentSceneName = "MountainPath_Intro";

        SceneManager.LoadScene(CurrentSceneName, LoadSceneMode.Additive);
        AudioController.Instance.PlayLevelBGM(AudioController.Instance.Intro);
    }

    /// <summary>
    /// Resets all player data, then gives 100 gold and spawn level 6 and hatches the first four
    /// MonsterJournalList entries, so that list needs at least four entries.
    /// </summary>
    public void InitPlayerStartSetup()
    {
        ClearPlayerData();

        PlayerController.Instance.Gold = 100;
        PlayerController.Instance.Inventory.InitStartSetup();

        PlayerController.Instance.CurrentSpawnLevel = 6;
        PlayerController.Instance.CurrentSpawnExp = 0;

        for (int i = 0; i < 4; i++)
            global::ProgressManager.Instance.HatchMonster(MonsterJournalList[i].GetComponent<Monster>());
    }

    /// <summary>
    /// addDefaultValues is passed on to ProgressManager.Clear.
    /// </summary>
    public void ClearPlayerData(bool addDefaultValues = true)
    {
        //Clear Menu History
        MenuList.MenuStack.Clear();

        //Clear PlayerData
        PlayerController.Instance.Clear();
        global::ProgressManager.Instance.Clear(addDefaultValues);

        //Clear Map
        UIController.Instance.IngameMenu.Map.Clear();
    }

    /// <summary>
    /// Adds every journal monster, then reorders the roster. Active must already hold at least four
    /// monsters, since indices 1 to 3 are read.
    /// </summary>
    protected void InitPlayerTestSetup()
    {
        PlayerController.Instance.Inventory.InitStartSetup();
        PlayerController.Instance.Gold = 2500;

        PlayerController.Instance.CurrentSpawnLevel = 12;
        PlayerController.Instance.CurrentSpawnExp = 0;

        global::ProgressManager.Instance.Clear();

        SaveGameManager.FillChampionScores();
        SaveGameManager.SaveGameSlot = 8;
        AddPlayerTestMonsters();

        // Example: Active [A,B,C,D] and Inactive [E,F,G]. Inactive becomes [E,F,G,B,C,D], Active
        // shrinks to [A], and the inserts give [E,G,A,F]. Inactive then drops E and F, then G,
        // leaving [B,C,D], and A at Active[2] becomes the follower.
        PlayerController.Instance.Monsters.Inactive.Add(PlayerController.Instance.Monsters.Active[1]);
        PlayerController.Instance.Monsters.Inactive.Add(PlayerController.Instance.Monsters.Active[2]);
        PlayerController.Instance.Monsters.Inactive.Add(PlayerController.Instance.Monsters.Active[3]);

        PlayerController.Instance.Monsters.Active.RemoveRange(1, 3);
        PlayerController.Instance.Monsters.Active.Insert(0, PlayerController.Instance.Monsters.Inactive[0]);
        PlayerController.Instance.Monsters.Active.Insert(1, PlayerController.Instance.Monsters.Inactive[PlayerController.Instance.Monsters.Inactive.Count - 4]);
        PlayerController.Instance.Monsters.Active.Insert(3, PlayerController.Instance.Monsters.Inactive[1]);

        PlayerController.Instance.Monsters.Inactive.RemoveRange(0, 2);
        // Count - 4 finds the same monster that was inserted at 192: removing two items shifts
        // both that monster's position and Count by two.
        PlayerController.Instance.Monsters.Inactive.RemoveRange(PlayerController.Instance.Monsters.Inactive.Count - 4, 1);

        PlayerController.Instance.Follower.Monster = PlayerController.Instance.Monsters.Active[2];
        PlayerController.Instance.Follower.SetVisuals(PlayerController.Instance.Monsters.Active[2]);

        global::ProgressManager.Instance.SetBool("enableMonsterJournal", true);
    }

    /// <summary>
    /// Journal prefabs and equipment entries are paired by index; journal monsters beyond the end
    /// of PlayerMonsterTestEquipment get no weapon.
    /// </summary>
    public void AddPlayerTestMonsters()
    {
        for (int i = 0; i < MonsterJournalList.Count; i++)
        {
            var monster = PlayerController.Instance.Monsters.AddMonsterByPrefab(MonsterJournalList[i]);
            monster.SetLevel(PlayerTestLevel);

            if (i < PlayerMonsterTestEquipment.Count)
                monster.Equipment.Equip(PlayerMonsterTestEquipment[i].GetComponent<Equipment>(), EquipmentManager.EquipmentSlot.Weapon);
        }
    }

    private void Update()
    {
       
    }

    /// <summary>
    /// Only records the request; the scene swap happens when PreparingChangeScene times out, and
    /// timer is passed as that state's duration.
    /// </summary>
    public void StartSceneChange(string targetScene, Vector2 originPosition, SceneChangeType changeType, float timer = 0f, string taggedObject = "", bool activatePlayerAfterTeleport = false)
    {
        this.activatePlayerAfterTeleport = activatePlayerAfterTeleport;
        this.taggedObject = taggedObject;
        this.targetScene = targetScene;
        this.originPosition = originPosition;

        GameState.SetState(GameStateManager.GameStates.PreparingChangeScene, timer);
        ChangeType = changeType;
    }

    /// <summary>
    /// Unloads while CurrentSceneName still names the old scene, and only then points it at the
    /// target. The game stays in ChangingScene until an OnSceneLoaded branch sets Exploring, and
    /// clearing cinematic sources stops registrations from the old scene from holding the game in
    /// Cinematic.
    /// </summary>
    public void ChangeScene()
    {
        UnloadCurrentScene();

        PlayerController.Instance.RegisteredPlayerRespawner = null;
        PlayerController.Instance.EndTransition();
        CurrentSceneName = targetScene;
        SceneManager.LoadScene(targetScene, LoadSceneMode.Additive);

        GameState.SetState(GameStateManager.GameStates.ChangingScene, 0f);
        GameState.ClearCinematicSources();
    }

    /// <summary>
    /// Empties every per-scene list before the asynchronous unload, so no list keeps objects from
    /// the scene being removed.
    /// </summary>
    public void UnloadCurrentScene()
    {
        Transions.Clear();
        DoorTransion = null;
        Doors.Clear();
        ScriptOwners.Clear();
        Torches.Clear();
        LightAffectedObjects.Clear();
        foreach (Monster monster in EnemiesSpawned)
        {
           Destroy(monster.gameObject);
        }
        EnemiesSpawned.Clear();

        SceneManager.UnloadSceneAsync(CurrentSceneName);
    }

    /// <summary>
    /// Runs for every loaded scene and branches on ChangeType, which is still the value set before
    /// that load.
    /// </summary>
    protected void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (ChangeType == SceneChangeType.Transition)
        {
            GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>().UpdateMinimap();

            foreach (Door door in Doors)
            {
                door.CheckIfDoorWasOpened();
            }

            //Find transition that was closest to players last position
            Transition closestTransition=null;
            float closestDistance = float.MaxValue;
            Vector2 playersMinimapPos = PlayerController.Instance.Minimap.CurrentEntry.Position;

            foreach (Transition transition in Transions)
            {
                // Each transition's position is offset by the player's minimap entry position,
                // scaled by 30*16 on x and 20*16 on y, before its distance to originPosition is
                // measured; minimap position (2,1) adds (960,320).
                Vector2 fullPos = transition.transform.position + new Vector3(playersMinimapPos.x * 30 * 16, playersMinimapPos.y * 20 * 16, 0);
                float distance = Vector2.Distance(originPosition, fullPos);
                if (distance < closestDistance)
                {
                    closestTransition = transition;
                    closestDistance = distance;
                }
            }

            // With no registered transitions the state stays ChangingScene, but the area title,
            // save and minimap reset still run.
            if (closestTransition != null)
            {
                closestTransition.AppearAfterSceneChange();
                GameState.SetState(GameStateManager.GameStates.Exploring);
                UIController.Instance.Minimap.UpdateKeys();
            }

            UIController.Instance.AreaTitle.Show();

            SaveGameManager.SaveGame();
            PlayerController.Instance.Minimap.UpdatePlayerPosition();
            UIController.Instance.Minimap.ResetPlayerPosition();
        }
        else if (ChangeType == SceneChangeType.DoorTransition)
        {
            GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>().UpdateMinimap();

            DoorTransion.AppearAfterSceneChange();
            GameState.SetState(GameStateManager.GameStates.Exploring);
            UIController.Instance.Minimap.UpdateKeys();
            UIController.Instance.AreaTitle.Show();

            SaveGameManager.SaveGame();
            PlayerController.Instance.Minimap.UpdatePlayerPosition();
            UIController.Instance.Minimap.ResetPlayerPosition();
        }
        else if (ChangeType == SceneChangeType.Teleport)
        {
            GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>().UpdateMinimap();
            // The loaded scene must contain an object tagged "Teleporter".
            GameObject teleporter = GameObject.FindWithTag("Teleporter");
            teleporter.GetComponent<Teleporter>().AppearAfterSceneChange();

            GameState.SetState(GameStateManager.GameStates.Exploring);
            UIController.Instance.Minimap.UpdateKeys();
            UIController.Instance.AreaTitle.Show();

            SaveGameManager.SaveGame();
        }
        else if (ChangeType == SceneChangeType.ToTestStartScene || ChangeType == SceneChangeType.ToStartScene || ChangeType == SceneChangeType.ScriptedSceneChange)
        {
            GameObject mapSettingsObj = GameObject.FindWithTag("MapSettings");
            // The MapSettings object is the default landing spot; a scripted change may redirect
            // to a tagged object, and an IntroScript object overrides the position later.
            GameObject teleportTargetObj = mapSettingsObj;
            if (ChangeType == SceneChangeType.ScriptedSceneChange)
            {
                if (activatePlayerAfterTeleport)
                {
                    PlayerController.Instance.gameObject.SetActive(true);
                    activatePlayerAfterTeleport = false;
                }

                if (taggedObject != null && taggedObject != string.Empty)
                {
                    GameObject destinationObj = GameObject.FindWithTag(taggedObject);
                    if (destinationObj != null)
                    {
                        teleportTargetObj = destinationObj;
                    }
                    else
                        Debug.LogWarning("Didn't find tagged object for Teleport: " + taggedObject);

                    // Cleared so that a later scripted change without a tag does not reuse this
                    // destination.
                    taggedObject = string.Empty;
                }
            }
            // Without a MapSettings object the player is not moved, even if a tagged destination
            // was found.
            if (mapSettingsObj != null)
            {
                MapSettings mapSettings = mapSettingsObj.GetComponent<MapSettings>();
                PlayerController.Instance.Physics.SetPlayerOnGround(teleportTargetObj.transform.position);
                mapSettings.UpdateMinimap();
            }

            GameObject introScriptObj = GameObject.FindWithTag("IntroScript");
            if (introScriptObj != null)
            {
                PlayerController.Instance.Physics.SetPlayerPosition(introScriptObj.transform.position);
            }


            // The player is hidden only after it has been positioned.
            if (ChangeType == SceneChangeType.ToStartScene)
                PlayerController.Instance.gameObject.SetActive(false);

            CameraController.Instance.AssignMap();
            GameState.SetState(GameStateManager.GameStates.Exploring);

            CameraController.Instance.FocusPlayer();

            OverlayController.Instance.StartFadeIn(Color.black, 2f);
        }
        else if (ChangeType == SceneChangeType.LoadGame)
        {
            CameraController.Instance.AssignMap();
            GameState.SetState(GameStateManager.GameStates.Exploring);
            CameraController.Instance.FocusPlayer();
            GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>().UpdateMinimap();
            UIController.Instance.Minimap.Show();

            // Move player if it is on an Obstacle and blocked by an AfterLoadRespawner
            Collider2D[] hits2d = Physics2D.OverlapPointAll(PlayerController.Instance.transform.position, RespawnerAfterLoadMask);
            foreach (Collider2D hit in hits2d)
            {
                if (hit != null && (
                    hit.GetComponent<AfterLoadRespawner>() != null ||
                    hit.GetComponent<MoveableObstacle>() != null))
                {
                    PlayerController.Instance.Physics.PhysObject.PositionPlayerAtMapSettings();
                    break;
                }
            }

            UIController.Instance.AreaTitle.Show();

            OverlayController.Instance.StartFadeIn(Color.black, 2f);
        }
        else if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            CameFromScene = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("MainScene");
        }
    }
}
