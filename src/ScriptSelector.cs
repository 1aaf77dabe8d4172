/// <summary>
/// A selector gets called, when the outcoming connection of a condition is blocked or a another connection with a selector has been blocked too
/// For node selectors the impulse has finally been blocked, if there are no connections left
/// </summary>
[System.Serializable]
public class ScriptSelector : ScriptNode
{
    protected int currentOutConnection;
    public int ConnectionsCount = 2;

    public ScriptSelector() { }
    
    public override int ConnectionSlots
    {
        get
        {
            return ConnectionsCount;
        }
    }

    public override void StartNode(ScriptImpulse impulse)
    {
        // Overwrites any outer selector's fallback, so nested selectors do not resume the outer
        // one once the inner one is used up.
        impulse.CallbackOnFail = this;
        currentOutConnection = 0;
    }

    /// <summary>
    /// Fails once every slot has been tried; with ConnectionsCount 2, index 2 blocks the impulse.
    /// </summary>
    public override bool Evaluate()
    {
        return currentOutConnection < ConnectionsCount;
    }

    public override bool IsFinished()
    {
        // every selector is finished, since automatically selects the next connection as a fail over
        return true;
    }

    public override int GetImpulseConnectionIndex()
    {
        return currentOutConnection;
    }

    /// <summary>
    /// Moves to the next slot and rewinds the impulse here so it is evaluated again.
    /// </summary>
    public override void ImpulseFailedCallback(ScriptImpulse impulse)
    {
        currentOutConnection++;
        impulse.CurrentNode = this;

        if (currentOutConnection >= ConnectionsCount)
        {
            // we can't use any more connections from this selector
            impulse.CallbackOnFail = null;
        }
    }
}
