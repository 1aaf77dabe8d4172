/*
 * During team stat calculation, multiplies damageMultiplicator by 1 + DamageBonus (1.1 by default)
 * for each monster whose Shield is above zero.
 */
using UnityEngine;

public class PassiveProtectedOffense : PassiveSkill
{
    public float DamageBonus = 0.1f;

    public override void OnCalculateTeamMonsterStats(Monster monster)
    {
        if (monster.Shield > 0)
        {
            MonsterStats ms = monster.CurrentStats;
            ms.damageMultiplicator *= 1f + DamageBonus;
            monster.CurrentStats = ms;
        }
    }
}
