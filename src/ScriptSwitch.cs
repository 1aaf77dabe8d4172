/// <summary>
/// A switch selects between a given number of connections
/// Every time the node is entered, the next connection is taken
/// </summary>
[System.Serializable]
public class ScriptSwitch : ScriptNode
{
    protected int currentOutConnection;
    public int ConnectionsCount = 2;

    public ScriptSwitch() { }

    public override int ConnectionSlots
    {
        get
        {
            return ConnectionsCount;
        }
    }

    public override void FinishNode(ScriptImpulse impulse)
    {
        // Advances after the connections are read, so the current entry uses the old index;
        // ConnectionsCount must not be zero.
        currentOutConnection = (currentOutConnection + 1) % ConnectionsCount;
    }

    public override bool IsFinished()
    {
        // every selector is finished, since automatically selects the next connection
        return true;
    }

    public override int GetImpulseConnectionIndex()
    {
        return currentOutConnection;
    }
}
