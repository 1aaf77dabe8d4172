/*
 * On Awake, adds the Steam platform component, which registers itself as the singleton.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    internal void Awake() 
    {
        gameObject.AddComponent<PCSteamPlatform>();
    }
}
