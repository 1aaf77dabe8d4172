/*
 * Chooses and carries out combat actions for one enemy monster. Each turn the manager calls
 * ResetAI, then calls PickAction once per action slot. PickAction rates the highest usable level
 * of every skill line with RateAction and keeps the best positive score. It also records damage
 * and hit figures for the manager's ordering, and subtracts the mana cost from a per-turn virtual
 * budget. When the manager reaches this monster's entry, StartPickedAction fetches the queued
 * action, picks a target by the action's target type and starts it. Scripted PredefinedActions can
 * force or forbid skill lines on given turns.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class MonsterAI : MonoBehaviour
{
    /// <summary>
    /// In RateAction this is the per-turn drop in the chance that a pure buff is chosen.
    /// </summary>
    private const float MonsterActingDelay = 0.3f;

    private Monster monster;
    /// <summary>
    /// Ally found by RateAction for the best pure heal. It is reset in each PickAction and flagged
    /// with WillReceiveHeal if that heal wins.
    /// </summary>
    private Monster healTarget;

    /// <summary>
    /// Best rating seen so far in the current PickAction. It starts at 0, so only actions rated
    /// above zero can be chosen.
    /// </summary>
    private float highestRating = 0;

    public List<PredefinedAIAction> PredefinedActions = new List<PredefinedAIAction>();

    /// <summary>
    /// Mana budget for this turn. ResetAI copies it from CurrentMana and each picked action's cost
    /// is subtracted, so several picks in one turn cannot overspend.
    /// </summary>
    private int virtualMana;
    /// <summary>
    /// Random factor between 0.7 and 1, rolled each turn, that scales how much of MaxMana
    /// GetAvailableMana allows.
    /// </summary>
    private float spendManaMultiplicator;

    public float DamageScore { get; protected set; }
    public int HitsCount { get; protected set; }
    public int OrderInTurn { get; protected set; }
    /// <summary>
    /// Set when another enemy's heal is already planned for this monster this turn, so RateAction
    /// skips it as a heal target. ResetAI clears it.
    /// </summary>
    public bool WillReceiveHeal { get; set; }

    private void Awake()
    {
        monster = GetComponent<Monster>();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Must run before PickAction each turn: it refills the virtual mana budget, clears the heal
    /// flag and rerolls the spend factor.
    /// </summary>
    public void ResetAI()
    {
        virtualMana = monster.CurrentMana;
        WillReceiveHeal = false;

        spendManaMultiplicator = Random.Range(0.7f, 1f);
    }

    /// <summary>
    /// Caps mana per action at MaxMana times the spend factor, cut further when the monster acts
    /// several times, and never above the remaining virtual mana. Example: MaxMana 100, factor 0.8
    /// and actionCount 2 give 80 × (0.5 + 0.2) = 56, then the minimum with virtualMana.
    /// </summary>
    public int GetAvailableMana()
    {
        int baseMana = Mathf.RoundToInt(monster.MaxMana * spendManaMultiplicator);
        if (monster.CurrentStats.actionCount > 1)
            baseMana = Mathf.RoundToInt(baseMana * (1f / monster.CurrentStats.actionCount + 0.2f));

        return Mathf.Min(virtualMana, baseMana);
    }

    /// <summary>
    /// Runs through the manager's timer when this monster's entry comes up. It reads the manager's
    /// current action rather than state kept here, then advances the manager's index, so each call
    /// uses up one queued entry.
    /// </summary>
    public void StartPickedAction()
    {
        BaseAction nextAction = CombatController.Instance.MonsterAI.GetCurrentAction();
        ITargetable target = null;
        // Target types not listed here leave the target null.
        switch (nextAction.TargetType)
        {
            case ETargetType.SingleEnemy:
                target = PickEnemyTarget();
                break;
            case ETargetType.AllEnemies:
                target = GameController.Instance.Combat.TargetPlayerMonsters;
                break;
            case ETargetType.SingleAlly:
                target = PickAllyTarget(nextAction);
                break;
            case ETargetType.Self:
                target = monster;
                break;
            case ETargetType.AllAllies:
                target = GameController.Instance.Combat.TargetEnemies;
                break;
        }
        monster.StartAction(nextAction, target);
        CombatController.Instance.MonsterAI.IncreaseCurrentAction();
    }

    public BaseAction PickAction()
    {
        // bestIndex stays -1 when no skill line rates above zero, and that case falls back to the
        // combat's first default action.
        int bestIndex = -1;
        highestRating = 0f;
        healTarget = null;
        OrderInTurn = -1;
        for (int i = 0; i < monster.SkillManager.Actions.Count; i++)
        {
            float rating = RateAction(monster.SkillManager.GetHighestUsableSkill(monster.SkillManager.Actions[i]));
            if (rating > highestRating)
            {
                bestIndex = i;
                highestRating = rating;
            }
        }

        BaseAction finalAction;
        if (bestIndex >= 0)
        {
            finalAction = monster.SkillManager.GetHighestUsableSkill(monster.SkillManager.Actions[bestIndex]);

            // A matching predefined entry with OnlyBaseLevel swaps in that entry's own action and
            // pins its slot in the turn order through OrderInTurn.
            foreach (PredefinedAIAction predefinedAction in PredefinedActions)
            {
                if (finalAction.IsSameActionLine(predefinedAction.Action.GetComponent<BaseAction>()) && predefinedAction.OnlyBaseLevel)
                {
                    finalAction = predefinedAction.Action.GetComponent<BaseAction>();
                    OrderInTurn = predefinedAction.OrderInTurn;
                    break;
                }
            }

            // Only a pure heal (one without damage) marks its planned target, so later RateAction
            // calls on other monsters this turn do not heal the same ally.
            if (finalAction.GetComponent<ActionHeal>() != null && finalAction.GetComponent<ActionDamage>() == null && healTarget != null)
            {
                healTarget.AI.WillReceiveHeal = true;
            }
        }
        else
        {
            finalAction = GameController.Instance.Combat.DefaultActions[0].GetComponent<BaseAction>();
        }

        ActionDamage damageAction = finalAction.GetComponent<ActionDamage>();
        HitsCount = 0;
        if (damageAction != null)
        {
            // DamageScore is multiplier × hit count × attack or magic. Example: multiplier 1.5, 3
            // hit timings and attack 20 give 90.
            float damage = damageAction.Type == EDamageType.Physical ? monster.BaseStats.attack : monster.BaseStats.magic;
            DamageScore = damageAction.DamageMultiplicator * damageAction.HitTimings.Count * damage;
            HitsCount = damageAction.HitTimings.Count;
        }
        else
        {
            DamageScore = 0f;
        }

        ActionBuff buffAction = finalAction.GetComponent<ActionBuff>();
        ActionHeal healAction = finalAction.GetComponent<ActionHeal>();
        ActionShield shieldAction = finalAction.GetComponent<ActionShield>();
        // Buff count, heal timings and shield timings replace HitsCount, checked in that order, so
        // a damaging heal reports its heal timings.
        if (buffAction != null)
        {
            HitsCount = buffAction.Buffs.Count;
        }
        else if (healAction != null)
        {
            HitsCount = healAction.HealTimings.Count;
        }
        else if (shieldAction != null)
        {
            HitsCount = shieldAction.ShieldTimings.Count;
        }

        // Later PickAction calls this turn then reject skills that no longer fit in virtualMana.
        virtualMana -= finalAction.GetManaCost(monster);
        return finalAction;
    }

    /// <summary>
    /// Returns -1 to rule an action out and 10 for a scripted action on its turn. Otherwise it
    /// returns a small score that rises with mana cost, plus random noise.
    /// </summary>
    private float RateAction(BaseAction action)
    {
        if (action.GetManaCost(monster) > virtualMana)
            return -1f;

        // The manager adds each pick to ActionPool as it is made, so a monster never picks the
        // same skill line twice in one turn.
        foreach (MonsterAIManager.ActionPoolEntry entry in CombatController.Instance.MonsterAI.ActionPool)
        {
            if (entry.Monster == monster && entry.PickedAction.IsSameActionLine(action))
                return -1f;
        }

        // A matching predefined action is forced on its scripted turn. Unless AllowOnOtherTurns is
        // set, it is banned on every other turn.
        foreach (PredefinedAIAction predefinedAction in PredefinedActions)
        {
            if (action.IsSameActionLine(predefinedAction.Action.GetComponent<BaseAction>()))
            {
                if (predefinedAction.Turn == CombatController.Instance.TurnCount)
                {
                    return 10f;
                }
                else if (!predefinedAction.AllowOnOtherTurns)
                {
                    return -1f;
                }
            }
        }

        // A pure heal is rated by its best living ally that is under 75% health and not already
        // being healed. Example: Mana 50 and an ally at half health give 0.05 + noise − 0.05 −
        // 0.03, a value from −0.03 to 0.07.
        if (action.GetComponent<ActionHeal>() != null && action.GetComponent<ActionDamage>() == null)
        {
            float bestRating = 0f;

            // Healing is rejected when the player has exactly one active monster.
            if (PlayerController.Instance.Monsters.Active.Count == 1)
                return -1f;

            foreach (Monster monster in CombatController.Instance.Enemies)
            {
                float healthFactor = (float)monster.CurrentHealth / monster.MaxHealth;
                if (monster.IsDead() == false && !monster.AI.WillReceiveHeal && healthFactor < 0.75f)
                {
                    float rating = action.Mana / 1000f + Random.Range(0f, 0.1f) - 0.1f * healthFactor - 0.03f;
                    if (rating > bestRating)
                    {
                        bestRating = rating;

                        // healTarget changes only when this heal also beats the best action rated
                        // so far in this PickAction.
                        if (rating > highestRating)
                            healTarget = monster;
                    }
                }
            }
            return bestRating;
        }

        ActionBuff buffAction = action.GetComponent<ActionBuff>();
        if (buffAction != null && action.GetComponent<ActionDamage>() == null)
        {
            // A group buff is rejected when at least half of the (living ally, buff) pairs already
            // hold the buff. Example: one buff, three living allies and two of them buffed give 2
            // ≥ 1.5, so it is rejected.
            if (action.TargetType == ETargetType.AllAllies)
            {
                int targetCount = 0;
                int successfulTargetCount = 0;

                foreach (BuffManager.BuffType buff in buffAction.Buffs)
                {
                    foreach (Monster monster in CombatController.Instance.Enemies)
                    {
                        if (monster.IsDead() == false)
                        {
                            ++targetCount;
                            if (monster.BuffManager.HasBuff(buff))
                                ++successfulTargetCount;
                        }
                    }
                }

                if (successfulTargetCount >= targetCount / 2f)
                    return -1f;
            }
            else
            {
                // A single-target buff is rejected only when every living ally already has at
                // least one of its buffs.
                bool hasUnbuffedMonster = false;
                foreach (Monster monster in CombatController.Instance.Enemies)
                {
                    if (monster.IsDead() == false)
                    {
                        bool hasBuff = false;
                        foreach (BuffManager.BuffType buff in buffAction.Buffs)
                        {
                            if (monster.BuffManager.HasBuff(buff))
                            {
                                hasBuff = true;
                                break;
                            }
                        }
                        if (!hasBuff)
                        {
                            hasUnbuffedMonster = true;
                            break;
                        }
                    }
                }
                if (!hasUnbuffedMonster)
                    return -1f;
            }

            // Unlike the earlier pool check, this one rejects a buff line already picked by any
            // monster this turn.
            foreach (MonsterAIManager.ActionPoolEntry entry in CombatController.Instance.MonsterAI.ActionPool)
            {
                if (entry.PickedAction.IsSameActionLine(action))
                    return -1f;
            }
            // The success chance is 0.7 at TurnCount 0, 0.4 at 1 and 0.1 at 2. Below zero the roll
            // always fails, so the result is −1 plus noise, while a success gives 1 to 1.1.
            float successRate = 0.7f - MonsterActingDelay * CombatController.Instance.TurnCount;
            float rating2 = (Random.Range(0f, 1f) <= successRate ? 1f : -1f);
            return rating2 + Random.Range(0f, 0.1f);
        }

        if (action.GetComponent<ActionShield>() != null && action.GetComponent<ActionDamage>() == null)
        {
            // Example: a shield with Mana 100 rates 0.01 to 0.11.
            return action.Mana / 1000f + Random.Range(0f, 0.1f) - 0.09f;
        }

        // Example: Mana 100 gives 0.03 to 0.13. A heal that also deals damage adds −(health
        // fraction)/10 + 0.05, so a monster at full health loses 0.05 and one at 20% health gains
        // 0.03.
        float rating3 = action.Mana / 1000f + Random.Range(0f, 0.1f) - 0.07f;
        if (action.GetComponent<ActionHeal>() != null)
        {
            rating3 += -monster.CurrentHealth / (float)monster.MaxHealth / 10 + 0.05f;
        }
        return rating3;
    }

    /// <summary>
    /// Picks a player monster uniformly at random, rerolling until it lands on a living one. The
    /// value returned by TryToTarget then becomes the target.
    /// </summary>
    private ITargetable PickEnemyTarget()
    {
        int playerMonsterCount = GameController.Instance.Combat.PlayerMonsters.Count;
        Monster target = GameController.Instance.Combat.PlayerMonsters[Random.Range(0, playerMonsterCount)];
        while (target.IsDead())
        {
            target = GameController.Instance.Combat.PlayerMonsters[Random.Range(0, playerMonsterCount)];
        }

        target = target.TryToTarget(monster);
        return target;
    }

    /// <summary>
    /// Returns the living ally with the highest rating, or null if none is alive. Heals favor the
    /// most wounded ally. An ally that already holds one of the buffs scores only 0.001 to 0.1;
    /// others score health fraction + 0.15 × DifficultyRating + up to 0.4. A redirect gives the
    /// caster 0, and any other action rates at random.
    /// </summary>
    private ITargetable PickAllyTarget(BaseAction action)
    {
        int allyCount = GameController.Instance.Combat.Enemies.Count;
        Monster target = null;
        float bestRating = -1f;
        foreach (Monster target2 in CombatController.Instance.Enemies)
        {
            if (target2.IsDead())
                continue;

            float rating = 0f;
            if (action.GetComponent<ActionHeal>() != null)
            {
                rating = 1f - (float)(target2.CurrentHealth) / target2.MaxHealth + Random.Range(0f, 0.1f);
            }
            else if (action.GetComponent<ActionBuff>() != null)
            {
                foreach (BuffManager.BuffType buff in action.GetComponent<ActionBuff>().Buffs)
                {
                    if (target2.BuffManager.HasBuff(buff))
                    {
                        rating = Random.Range(0.001f, 0.1f);
                        break;
                    }
                }
                if (rating == 0f)
                {
                    rating = (float)target2.CurrentHealth / target2.MaxHealth + target2.DifficultyRating * 0.15f + Random.Range(0f, 0.4f);
                }
            }
            else if (action.GetComponent<ActionRedirect>() != null && target2 == monster)
            {
                rating = 0f;
            }
            else
            {
                rating = Random.Range(0f, 1f);
            }

            if (rating > bestRating)
            {
                bestRating = rating;
                target = target2;
            }
        }
        return target;
    }

    /// <summary>
    /// Inspector entry that scripts a skill. Turn is the turn it is forced on, and
    /// AllowOnOtherTurns allows normal use on other turns. OnlyBaseLevel swaps in this exact
    /// action, and OrderInTurn pins its slot, where -1 leaves it free.
    /// </summary>
    [System.Serializable]
    public class PredefinedAIAction
    {
        public int Turn;
        public GameObject Action;
        public bool AllowOnOtherTurns;
        public bool OnlyBaseLevel;
        public int OrderInTurn;
    }
}
