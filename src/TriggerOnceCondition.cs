/*
 * Passes only the first time for its node ID, recording that in a progress flag; after that it
 * takes the false connection if one exists.
 */
using UnityEngine;

[System.Serializable]
public class TriggerOnceCondition : ScriptCondition
{
    public TriggerOnceCondition() { }

    protected override bool EvaluateCondition()
    {
        if (!ProgressManager.Instance.GetBool("TriggerOnce" + ID))
        {
            ProgressManager.Instance.SetBool("TriggerOnce" + ID, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// As a starting node it stops asking for impulses once it has fired, unless a false branch is
    /// connected.
    /// </summary>
    public override bool ShouldStartImpulse()
    {
        return !ProgressManager.Instance.GetBool("TriggerOnce" + ID) || GetConnections(1).Count > 0;
    }
}
