/*
 * Starts and immediately steps an impulse when a monster's combat turn ends.
 */
using UnityEngine;

[System.Serializable]
public class MonsterTurnFinishedTrigger : ScriptTrigger
{
    public MonsterTurnFinishedTrigger() { }

    public override void MonsterEndCombatTurn()
    {
        Trigger();
    }
}
