using UnityEngine;

/// <summary>
/// Root of a scene that is neither a map nor the main scene; tells Utils.GetWorldData which world
/// data the scene uses.
/// </summary>
public class ScriptedScene : MonoBehaviour
{
	public WorldData WorldData;
}
