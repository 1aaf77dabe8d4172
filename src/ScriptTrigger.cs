using UnityEngine;

/// <summary>
/// A trigger is always the start of a impulse behavior.
/// It can have dedicated impulses or prompt existing ones.
/// </summary>
[System.Serializable]
public abstract class ScriptTrigger : ScriptNode
{
    protected ScriptTrigger() { }

    public override bool IsFinished()
    {
        return true;
    }

    public override bool ShouldStartImpulse()
    {
        return false;
    }

    /// <summary>
    /// Runs the first update right away so the impulse reacts in the same frame as the event.
    /// </summary>
    public ScriptImpulse Trigger()
    {
        ScriptImpulse impulse = ScriptOwner.CreateImpulse(this, this);
        ScriptOwner.UpdateImpulse(impulse);
        return impulse;
    }
}
