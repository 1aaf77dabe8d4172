/*
 * Starts and immediately steps an impulse when its owner signals that the map has loaded.
 */
using UnityEngine;

[System.Serializable]
public class MapLoadedTrigger : ScriptTrigger
{
    public MapLoadedTrigger() { }

    public override void MapLoaded()
    {
        Trigger();
    }
}
