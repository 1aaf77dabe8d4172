/*
 * Starts and immediately steps an impulse when its owner reports combat finishing.
 */
using UnityEngine;

[System.Serializable]
public class FinishCombatTrigger : ScriptTrigger
{
    public FinishCombatTrigger() { }

    public override void FinishCombat()
    {
        Trigger();
    }
}
