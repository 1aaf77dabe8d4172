/*
 * On touch, starts and immediately steps an impulse, but only while the game is in the Exploring
 * state.
 */
using UnityEngine;

[System.Serializable]
public class TouchTrigger : ScriptTrigger
{
    public TouchTrigger() { }

    public override void Touch()
    {
        if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Exploring))
        {
            Trigger();
        }
    }
}
