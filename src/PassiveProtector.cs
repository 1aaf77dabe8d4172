/*
 * During team stat calculation, multiplies damageReduction by 1 - damageReduction (0.85 by
 * default). This applies to monsters of MonsterType, or to every monster when MonsterType is Any.
 */
using UnityEngine;

public class PassiveProtector : PassiveSkill
{
    public EMonsterType MonsterType;
    public float damageReduction = 0.15f;

    public override void OnCalculateTeamMonsterStats(Monster monster)
    {
        if (MonsterType == EMonsterType.Any || MonsterType == monster.MonsterType)
        {
            MonsterStats ms = monster.CurrentStats;
            ms.damageReduction *= 1f - damageReduction;
            monster.CurrentStats = ms;
        }
    }
}
