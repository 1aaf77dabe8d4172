/*
 * In combat only, multiplies the owner's damageMultiplicator by 1 + DamageIncrease when exactly
 * the needed number of other allies count as absent. An ally counts if it is dead, or if it has
 * finished its turn without a damage action.
 */
using UnityEngine;

public class PassiveSingleStrike : PassiveSkill
{
    public float DamageIncrease = 0.3f;

    public override void OnCalculateStats(Monster monster)
    {
        if (!GameStateManager.Instance.IsCombat()) return;
        var aliveOrPassingCount = 0;
        foreach (Monster m in CombatController.Instance.GetAlliedMonsters(monster))
        {
            if (m != monster)
            {
                if (m.IsDead())
                {
                    aliveOrPassingCount++;
                }
                else if (m.FinishedTurn)
                {
                    // A finished ally counts as passing when it has no current action or its
                    // action has no ActionDamage component.
                    if (m.CurrentActionClass == null || m.CurrentActionClass.GetComponent<ActionDamage>() == null)
                        aliveOrPassingCount++;
                }
            }
        }
        // Normally two other allies must count. In a keeper battle, on turn 0, for the side that
        // starts, one is enough.
        var needed = CombatController.Instance.CurrentEncounter.IsKeeperBattle && CombatController.Instance.TurnCount == 0 && CombatController.Instance.IsStartingPlayer() == monster.BelongsToPlayer ? 1 : 2;
        if (aliveOrPassingCount == needed)
        {
            MonsterStats ms = monster.CurrentStats;
            ms.damageMultiplicator *= 1f + DamageIncrease;
            monster.CurrentStats = ms;
        }
    }
}
