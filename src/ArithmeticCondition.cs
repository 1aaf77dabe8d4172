/*
 * Serves as the base for conditions that compare a number against CompareValue using the chosen
 * Operation. Subclasses fetch the number and pass it to EvaluateOperation.
 */
using UnityEngine;

[System.Serializable]
public abstract class ArithmeticCondition : ScriptCondition
{
    public enum ArithmeticOperation
    {
        Equal,
        Greater,
        Lower,
        GreaterEqual,
        LowerEqual,
        Not
    }

    public ArithmeticOperation Operation;
    public float CompareValue;

    protected ArithmeticCondition() { }

    /// <summary>
    /// Puts value on the left of the comparison. For example, Greater with CompareValue 3 is true
    /// for 4 but false for 3. An Operation outside the listed cases yields false.
    /// </summary>
    protected bool EvaluateOperation(float value)
    {
        switch (Operation)
        {
            case ArithmeticOperation.Equal: return (value == CompareValue);
            case ArithmeticOperation.Greater: return (value > CompareValue);
            case ArithmeticOperation.Lower: return (value < CompareValue);
            case ArithmeticOperation.GreaterEqual: return (value >= CompareValue);
            case ArithmeticOperation.LowerEqual: return (value <= CompareValue);
            case ArithmeticOperation.Not: return (value != CompareValue);
        }
        return false;
    }
}
