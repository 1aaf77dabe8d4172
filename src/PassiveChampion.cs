using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks a champion (among SkillManager.ChampionSkills) and gives it the Champion buff's
/// increased health, attack and mana regeneration and several actions per turn.
/// EncounterMonsters and EncounterLevel set up its rematch; with no monsters it is fought alone.
/// </summary>
public class PassiveChampion : PassiveSkill
{
    public float HealthIncrease = 2f;
    public float AttackIncrease = 0.5f;
    public float ManaRegenerationIncrease = 1f;
    public int ActionCount = 2;
    public int EncounterLevel;
    public List<GameObject> EncounterMonsters;

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Champion);
    }

    public override void OnCalculateStats(Monster monster)
    {
        MonsterStats ms = monster.CurrentStats;
        ms.healthMulti *= 1f + HealthIncrease;
        ms.attackMulti *= 1f + AttackIncrease;
        ms.manaRegenerationMulti *= 1f + ManaRegenerationIncrease;
        ms.actionCount = Mathf.Max(ms.actionCount, ActionCount);
        monster.CurrentStats = ms;
    }
}
