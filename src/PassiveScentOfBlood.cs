/*
 * During enemy stat calculation, multiplies each enemy's damageReduction by 1 + DamageBonus.
 */
using UnityEngine;

public class PassiveScentOfBlood : PassiveSkill
{
    public float DamageBonus = 0.1f;

    public override void OnCalculateEnemyStats(Monster enemy)
    {
        MonsterStats ms = enemy.CurrentStats;
        ms.damageReduction *= 1f + DamageBonus;
        enemy.CurrentStats = ms;
    }
}
