/*
 * Passes when the familiar type of the player's familiar monster equals the selected Familiar
 * value.
 */
using UnityEngine;

[System.Serializable]
public class FamiliarCondition : ScriptCondition
{
    public EFamiliar Familiar;

    public FamiliarCondition() { }

    protected override bool EvaluateCondition()
    {
        return PlayerController.Instance.Monsters.Familiar.gameObject.GetComponent<MonsterFamiliar>().FamiliarType == Familiar;
    }
}
