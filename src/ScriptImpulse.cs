using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carries one path of execution through the node graph, one node at a time.
/// </summary>
public class ScriptImpulse
{
    public ScriptOwner ScriptOwner { get; protected set; }
    public ScriptNode CurrentNode { get; set; }
    public ScriptNode StartNode { get; protected set; }
    public ScriptNode CallbackOnFail { get; set; }
    public bool LockContinue { get; set; }

    /// <summary>
    /// Starting the node runs immediately, so nodes that finish at once pass on within this call.
    /// </summary>
    public void Start(ScriptNode startNode, ScriptNode currentNode, ScriptOwner scriptOwner)
    {
        this.StartNode = startNode;
        this.CurrentNode = currentNode;
        this.ScriptOwner = scriptOwner;
        StartCurrentNode();
    }

    /// <summary>
    /// Returns false once the impulse is blocked or done, which tells the owner to drop it.
    /// </summary>
    public bool UpdateImpulse()
    {
        // evaluate and update the next node (if there is one, but only if the current one is finished)
        if (CurrentNode != null && (EvaluateCurrentNode()))
        {
            CurrentNode.Update();
            CheckNodeFinish();
            return true;
        }

        return false;
    }

    /// <summary>
    /// On failure, the registered selector rewinds CurrentNode to itself and evaluation retries,
    /// recursing until a branch passes or no fallback remains.
    /// </summary>
    private bool EvaluateCurrentNode()
    {
        if (CurrentNode.Evaluate())
        {
            // found condition or selector that can be used
            if (!(CurrentNode is ScriptCondition) && !(CurrentNode is ScriptSelector))
            {
                // if the callback is set but not cleared, we know that at least one selector has been skipped so no callbacks should take place
                CallbackOnFail = null;
            }

            return true;
        }
        else
        {
            // Cleared first so, without a callback, the impulse counts as finished.
            CurrentNode = null;

            if (CallbackOnFail != null)
            {
                CallbackOnFail.ImpulseFailedCallback(this);
                return EvaluateCurrentNode();
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// LockContinue holds the impulse on a finished node until released.
    /// </summary>
    protected void CheckNodeFinish()
    {
        if (CurrentNode.IsFinished() && !LockContinue)
        {
            // Connections are read before FinishNode, because a switch advances its index there.
            List<ScriptNode> nodes = CurrentNode.GetConnections(CurrentNode.GetImpulseConnectionIndex());
            CurrentNode.FinishNode(this);

            if (nodes.Count > 0)
            {
                CurrentNode = nodes[0];
                StartCurrentNode();

                // Every connection after the first forks into its own impulse with the same start
                // node.
                for (int i = 1; i < nodes.Count; i++)
                {
                    ScriptOwner.CreateImpulse(StartNode, nodes[i]);
                }
            }
            else
            {
                CurrentNode = null;
            }
        }
    }

    protected void StartCurrentNode()
    {
        CurrentNode.ScriptOwner = ScriptOwner;
        // Resets the finished flag, since the same node asset is reused by every pass.
        CurrentNode.Clear();
        CurrentNode.StartNode(this);

        // Evaluates at once so chains of instant nodes run in a single frame.
        if (EvaluateCurrentNode())
        {
            CheckNodeFinish();
        }
    }

    public bool IsFinished()
    {
        return CurrentNode == null;
    }
}
