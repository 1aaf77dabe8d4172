/*
 * Starts an impulse on interaction and returns it to the owner, and always reports that
 * interaction is possible.
 */
using UnityEngine;

[System.Serializable]
public class InteractTrigger : ScriptTrigger
{
    public InteractTrigger() { }

    public override ScriptImpulse Interact()
    {
        return Trigger();
    }
    
    public override bool CanInteract()
    {
        return true;
    }
}
