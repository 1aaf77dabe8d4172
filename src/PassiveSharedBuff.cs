/*
 * When a monster receives a buff, grants the configured BuffType to one other living ally that can
 * take it, picked at random.
 */
using UnityEngine;

public class PassiveSharedBuff : PassiveSkill
{
    public BuffManager.BuffType BuffType;

    public override void OnReceiveBuff(Monster target, BuffManager.BuffType buffType)
    {
        Monster withLowestPriority = null;
        float lowestRandom = -1;
        foreach (Monster m in CombatController.Instance.GetAlliedMonsters(target))
        {
            if (m != target && !m.IsDead() && m.BuffManager.CanApplyBuff(BuffType))
            {
                // Each candidate draws a random number and the highest draw is kept, so every
                // eligible ally has an equal chance.
                var rand = Random.Range(0f, 1f);
                if (rand > lowestRandom)
                {
                    lowestRandom = rand;
                    withLowestPriority = m;
                }
            }
        }
        if (withLowestPriority != null) withLowestPriority.BuffManager.AddBuff(BuffType);
    }
}
