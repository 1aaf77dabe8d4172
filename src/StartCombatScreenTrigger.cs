/*
 * Starts and immediately steps an impulse when its owner reports that the combat screen is
 * starting.
 */
using UnityEngine;

[System.Serializable]
public class StartCombatScreenTrigger : ScriptTrigger
{
    public StartCombatScreenTrigger() { }

    public override void StartCombatScreen()
    {
        Trigger();
    }
}
