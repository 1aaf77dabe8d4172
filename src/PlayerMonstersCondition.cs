/*
 * Compares either the player's total monster count or the value of GetHighestHatchableLevel
 * against CompareValue, as Condition selects. A Condition outside the listed cases fails.
 */
using UnityEngine;

[System.Serializable]
public class PlayerMonstersCondition : ArithmeticCondition
{
    public enum ConditionType
    {
        Count,
        HighestLevel
    }

    public ConditionType Condition;

    public PlayerMonstersCondition() { }

    protected override bool EvaluateCondition()
    {
        switch (Condition)
        {
            case ConditionType.Count: return EvaluateOperation(PlayerController.Instance.Monsters.TotalCount);
            case ConditionType.HighestLevel: return EvaluateOperation(PlayerController.Instance.Monsters.GetHighestHatchableLevel());
        }

        return false;
    }
}
