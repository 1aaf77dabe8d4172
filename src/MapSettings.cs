using UnityEngine;
using UnityEngine.SceneManagement;

//This class is used on every scene to set sceneSettings when loaded
public class MapSettings : MonoBehaviour
{
    public AudioClip BGM;
    public MapData MapData; //These are the data that are used/set, when a new scene is loaded
    public WorldData WorldData; //global worldData. Should be set by GameController

    [ReadOnly]
    public int ID; //map id is set inside the worldmap! Do not change it here!
    [ReadOnly]
    public int NodeCounter; //map data for minimap paths are set inside the worldmap! Do not change it here!

    // Use this for initialization
    private void Start()
    {
        // When a map is played on its own, MainScene is loaded first and it reloads this scene
        // through CameFromScene.
        if (GameController.Instance == null)
        {
            GameController.CameFromScene = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            // Map music is skipped while the intro track plays, so the intro runs across scene
            // loads.
            if (AudioController.Instance.CurrentLevelBGM != AudioController.Instance.Intro)
            {
                if (BGM != null)
                    GameController.Instance.Audio.PlayLevelBGM(BGM);
                else
                    GameController.Instance.Audio.PlayLevelBGM(MapData.MapArea.GetComponent<MapArea>().BGM);
            }
        }
    }

    /// <summary>
    /// A minimap entry is created only the first time a scene is visited. Later visits reuse the
    /// stored entry.
    /// </summary>
    public void UpdateMinimap()
    {
        MinimapEntry entry = PlayerController.Instance.Minimap.GetMapEntry(GameController.Instance.CurrentSceneName);
        if (entry == null)
        {
            entry = PlayerController.Instance.Minimap.CreateMinimapEntry(MapData);
        }
        PlayerController.Instance.Minimap.CurrentEntry = entry;
    }
}
