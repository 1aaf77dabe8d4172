/*
 * When an enemy dies with Bleed, copies each of its bleed damage entries onto its surviving allies
 * as new Bleed stacks, then clears the dead enemy's Bleed.
 */
using System.Collections.Generic;

public class PassiveSplatter : PassiveSkill
{
    public override void OnEnemyDeath(Monster monster, Monster enemy)
    {
        SpecialBuff specialBuff = enemy.BuffManager.GetSpecialBuff(BuffManager.ESpecialBuff.Bleed);
        if (specialBuff != null)
        {
            BleedBuff bleed = (BleedBuff)specialBuff;
            List<Monster> priority = new List<Monster>();
            foreach (Monster m in CombatController.Instance.GetAlliedMonsters(enemy))
            {
                if (m != enemy && !m.IsDead())
                {
                    priority.Add(m);
                }
            }
            if (priority.Count > 0)
            {
                var i = 0;
                for (int j = 0; j < bleed.DamageList.Count; j++)
                {
                    BleedBuff newBleed = (BleedBuff)priority[i].BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Bleed, 1, true);
                    newBleed.AddDamage(bleed.DamageList[j]);
                    // Entries alternate between the first two survivors, so three entries go
                    // first, second, first. Any further allies get none.
                    if (priority.Count > 1) i = i == 0 ? 1 : 0;
                }
            }
            // Bleed is removed even when no ally was left to receive it.
            enemy.BuffManager.RemoveSpecialBuff(BuffManager.ESpecialBuff.Bleed, 0);
        }
    }
}
