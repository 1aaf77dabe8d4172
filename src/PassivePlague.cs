/*
 * When a poison tick hits an enemy, a Chance roll may spread one Poison debuff to another living
 * ally of that enemy that can still take Poison.
 */
using UnityEngine;

public class PassivePlague : PassiveSkill
{
    public float Chance = 0.5f;

    public override void OnTriggerPoisonDamage(Monster monster, Monster enemy, int damage, float intensity)
    {
        if (Random.Range(0f, 1f) < Chance)
        {
            Monster target = null;
            foreach (Monster m in CombatController.Instance.GetAlliedMonsters(enemy))
            {
                if (m != enemy && !m.IsDead() && m.BuffManager.CanApplyDebuff(BuffManager.DebuffType.Poison))
                {
                    // The first eligible monster is always taken, and each later one replaces it
                    // on a coin flip. With three candidates the last wins half the time, so the
                    // pick is not uniform.
                    if (target == null || Random.Range(0f, 1f) < 0.5f) target = m;
                }
            }
            if (target != null)
            {
                // The skill manager is told about the original enemy, not the monster that
                // actually receives the new Poison.
                monster.SkillManager.OnApplyDebuffToEnemy(monster, null, enemy, BuffManager.DebuffType.Poison);
                target.BuffManager.AddDebuff(BuffManager.DebuffType.Poison);
            }
        }
    }
}
