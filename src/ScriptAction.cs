using UnityEngine;

/// <summary>
/// An action node is able to perform an action on the script owner or the player
/// </summary>
[System.Serializable]
public abstract class ScriptAction : ScriptNode
{
    protected ScriptAction() { }
}
