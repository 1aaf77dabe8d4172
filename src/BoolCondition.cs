/*
 * Passes when the progress boolean named VariableName equals IsSet, so IsSet false tests that the
 * flag is unset.
 */
using UnityEngine;

[System.Serializable]
public class BoolCondition : ScriptCondition
{
    public string VariableName;
    public bool IsSet = true;

    public BoolCondition() { }

    protected override bool EvaluateCondition()
    {
        bool value = ProgressManager.Instance.GetBool(VariableName);
        return (value == IsSet);
    }
}
