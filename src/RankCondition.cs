/*
 * Passes when the player's keeper rank is at least RequiredRank, comparing the enum values by
 * their underlying numbers.
 */
using UnityEngine;

[System.Serializable]
public class RankCondition : ScriptCondition
{
    public EKeeperRank RequiredRank;

    public RankCondition() { }

    protected override bool EvaluateCondition()
    {
        return PlayerController.Instance.Rank.GetKeeperRank() >= RequiredRank;
    }
}
