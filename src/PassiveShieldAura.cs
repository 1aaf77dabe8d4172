/*
 * During team stat calculation, multiplies each monster's shieldMultiplicator by 1 + ShieldBonus,
 * which is 1.1 by default.
 */
using UnityEngine;

public class PassiveShieldAura : PassiveSkill
{
    public float ShieldBonus = 0.1f;

    public override void OnCalculateTeamMonsterStats(Monster monster)
    {
        MonsterStats ms = monster.CurrentStats;
        ms.shieldMultiplicator *= 1f + ShieldBonus;
        monster.CurrentStats = ms;
    }
}
