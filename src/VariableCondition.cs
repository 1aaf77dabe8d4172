/*
 * Compares the integer progress variable named VariableName against CompareValue using the chosen
 * Operation.
 */
using UnityEngine;

[System.Serializable]
public class VariableCondition : ArithmeticCondition
{
    public string VariableName;

    public VariableCondition() { }

    protected override bool EvaluateCondition()
    {
        int value = ProgressManager.Instance.GetInt(VariableName);
        return EvaluateOperation(value);
    }
}
