using UnityEngine;

/// <summary>
/// A condition node serves as a connection between two action nodes
/// It is able to evaluate the game state and if certain criteria are matching, the impulse will be able to proceed through this node
/// </summary>
[System.Serializable]
public abstract class ScriptCondition : ScriptNode
{
    protected int connectionIndex;

    protected abstract bool EvaluateCondition();

    protected ScriptCondition() { }

    public override bool IsFinished()
    {
        return true;
    }

    /// <summary>
    /// True routes to slot 0; false routes to slot 1 only when it has connections, otherwise the
    /// impulse stops here.
    /// </summary>
    public override bool Evaluate()
    {
        if (EvaluateCondition())
        {
            // Remembered so GetImpulseConnectionIndex picks the branch chosen by the last
            // evaluation.
            connectionIndex = 0;
            return true;
        }
        else if (GetConnections(1).Count > 0)
        {
            // only accept false connections if there are any
            connectionIndex = 1;
            return true;
        }
        else
        {
            return false;
        }
    }

    public override int ConnectionSlots
    {
        get
        {
            return 2; // conditions need two connections (for true and false)
        }
    }

    /// <summary>
    /// Editor colours: green for the true slot, orange for the false slot.
    /// </summary>
    public override Color GetConnectionColor(int connectionSlot)
    {
        if (connectionSlot == 0)
        {
            return new Color(0.0f, 1.0f, 0.5f);
        }
        else
        {
            return new Color(1.0f, 0.3f, 0.0f);
        }
    }

    public override int GetImpulseConnectionIndex()
    {
        return connectionIndex;
    }
}
