/*
 * Rates the owning monster's affordable actions and keeps, for each of three turn slots (first,
 * middle, last), the highest-scoring action together with the target it picked. RateActions clears
 * the three stored bests and then calls RateAction for every skill the current mana can pay for,
 * plus the controller's first default action. RateAction gives each slot a score based on the
 * action's components (heal, damage with debuff and shield bonuses, buff, or shield). It then adds
 * a mana-cost term and replaces a stored best only when the new score is strictly higher. GetPower
 * and GetStrongestPowerAmongAllies scale damage by how this monster compares to its strongest
 * ally, and GetBuffRating weighs buffs by the ally's remaining health.
 */
using UnityEngine;
using RewiredConsts;

public class KeeperMonsterAI : MonoBehaviour
{
    /// <summary>
    /// An action paired with its score and chosen target; a default value has a null action, rating
    /// 0 and a null target.
    /// </summary>
    public struct RatedAction
    {
        public BaseAction action;
        public float Rating;
        public Monster Target;
    }

    /// <summary>
    /// Every rating method reads Monster, so this cached component must exist before RateActions
    /// runs.
    /// </summary>
    private void Awake()
    {
        Monster = GetComponent<Monster>();
    }

    public void RateActions()
    {
        // Resetting sets each stored rating to 0, so a candidate must score above 0 to be kept; a
        // slot no candidate beats keeps a null action.
        BestFirstAction = new RatedAction();
        BestMiddleAction = new RatedAction();
        BestLastAction = new RatedAction();

        foreach (BaseAction action in Monster.SkillManager.Actions)
        {
            // A cost equal to the current mana is still allowed.
            if (action.GetManaCost(Monster) <= Monster.CurrentMana)
                RateAction(action);
            // This runs on every pass of the loop and ignores mana. Because replacement needs a
            // strictly higher rating, rating it again leaves the stored bests unchanged.
            RateAction(CombatController.Instance.DefaultActions[0].GetComponent<BaseAction>());
        }
    }

    /// <summary>
    /// Only the first matching branch runs, in the order heal, damage, buff, shield, so an action
    /// with both damage and shield components is rated as damage. Slots a branch leaves alone keep
    /// rating 0 and a null target before the mana term is added.
    /// </summary>
    private void RateAction(BaseAction action)
    {
        RatedAction first = new RatedAction();
        RatedAction middle = new RatedAction();
        RatedAction last = new RatedAction();

        first.action = action;
        middle.action = action;
        last.action = action;

        // HEAL
        if (action.GetComponent<ActionHeal>() != null)
        {
            ActionHeal actionHeal = action.GetComponent<ActionHeal>();
            ActionRemoveDebuff actionCleanse = action.GetComponent<ActionRemoveDebuff>();

            // Example: HealAmount 10, ScaleMagic 0.5, magic 20, two timings, multiplier 1 gives
            // (10 + 10) * 2 * 1 = 40.
            float healValue = (actionHeal.HealAmount + actionHeal.ScaleMagic * Monster.CurrentStats.magic) * actionHeal.HealTimings.Count * Monster.CurrentStats.healMultiplicator;
            if (action.TargetType == ETargetType.SingleAlly)
            {
                float bestRating = 0f;

                foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(Monster))
                {
                    if (ally.IsDead()) continue;

                    // Healing is capped by missing health and then divided by max health. Example:
                    // an ally at 70 of 100 with healValue 40 scores min(30, 40) / 100 = 0.3, while
                    // a full-health ally scores 0.
                    float rating = Mathf.Min(ally.MaxHealth - ally.CurrentHealth, healValue);
                    rating /= ally.MaxHealth;

                    if (actionCleanse != null)
                        rating += Mathf.Min(ally.BuffManager.GetTotalDebuffCount(), actionCleanse.Count) * 0.2f;

                    // bestRating starts at 0, so if no living ally gains anything the first target
                    // stays null.
                    if (rating > bestRating)
                    {
                        bestRating = rating;
                        first.Target = ally;
                    }
                }
                // Example: 0.3 becomes 3.
                first.Rating = bestRating * 10f;
            }
            else
            {
                float cleanseRating = 0f;
                float monsterTotalRating = 0f;

                foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(Monster))
                {
                    if (ally.IsDead()) continue;

                    // Healing
                    float rating = Mathf.Min(ally.MaxHealth - ally.CurrentHealth, healValue);
                    // The healed fractions of all living allies are summed, so a group heal scores
                    // higher when several allies are hurt.
                    monsterTotalRating += rating / ally.MaxHealth;

                    // Cleansing
                    if (actionCleanse != null)
                        cleanseRating = Mathf.Min(ally.BuffManager.GetTotalDebuffCount(), actionCleanse.Count);
                }
                // Example: fractions 0.3 and 0.2 with cleanseRating 1 give 5 + 2 = 7.
                first.Rating = monsterTotalRating * 10f + cleanseRating * 2f;
            }
        }

        else if (action.GetComponent<ActionDamage>() != null)
        {
            ActionDamage actionDamage = action.GetComponent<ActionDamage>();
            ActionDebuff actionDebuff = action.GetComponent<ActionDebuff>();
            ActionShield actionShield = action.GetComponent<ActionShield>();

            // SINGLE TARGET
            if (action.TargetType == ETargetType.SingleEnemy)
            {
                float damageMultiplicator = actionDamage.DamageMultiplicator * actionDamage.HitTimings.Count;
                // This monster's power for the damage type is divided by the strongest allied
                // power. Example: 30 against a strongest of 60 gives 0.5.
                float power = GetPower(actionDamage.Type == EDamageType.Physical ? Monster.CurrentStats.attack : Monster.CurrentStats.magic, Monster) / GetStrongestPowerAmongAllies();

                foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(Monster))
                {
                    if (enemy.IsDead()) continue;

                    // The enemy's multiplier for this element makes favourable matchups score
                    // higher.
                    float damageRating = damageMultiplicator * enemy.SkillManager.GetDamageMultiplier(actionDamage.Element, actionDamage.TypeElement);

                    float debuffBonusRating = 0f;
                    if (actionDebuff != null)
                    {
                        foreach (BuffManager.DebuffType debuff in actionDebuff.Debuffs)
                        {
                            if (enemy.BuffManager.CanApplyDebuff(debuff))
                            {
                                // Every debuff the enemy can still receive adds twice the apply
                                // chance.
                                debuffBonusRating += actionDebuff.ApplyChance * 2;
                            }
                        }
                    }

                    // Later slots weigh damage more heavily, and earlier slots reward hit count.
                    // Example: damageRating 2, power 1, two hits and no debuff give first 1 + 2 =
                    // 3, middle 4 + 1 = 5, last 6.
                    float firstRating = damageRating * 0.5f * power + debuffBonusRating + actionDamage.HitTimings.Count;
                    float middleRating = damageRating * 2 * power + debuffBonusRating + actionDamage.HitTimings.Count * 0.5f;
                    float lastRating = damageRating * 3 * power + debuffBonusRating;
                    
                    // Each slot keeps its own best enemy, so the three slots may target different
                    // enemies.
                    if (firstRating > first.Rating)
                    {
                        first.Rating = firstRating;
                        first.Target = enemy;
                    }


                    if (middleRating > middle.Rating)
                    {
                        middle.Rating = middleRating;
                        middle.Target = enemy;
                    }

                    if (lastRating > last.Rating)
                    {
                        last.Rating = lastRating;
                        last.Target = enemy;
                    }
                }
            }
            else //MULTITARGET
            {
                float damageRating = 0f;

                float damageMultiplicator = actionDamage.DamageMultiplicator * actionDamage.HitTimings.Count;
                float power = GetPower(actionDamage.Type == EDamageType.Physical ? Monster.CurrentStats.attack : Monster.CurrentStats.magic, Monster) / GetStrongestPowerAmongAllies();

                float debuffBonusRating = 0f;

                foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(Monster))
                {
                    if (enemy.IsDead()) continue;

                    // Damage potential is summed over all living enemies.
                    damageRating += damageMultiplicator * enemy.SkillManager.GetDamageMultiplier(actionDamage.Element, actionDamage.TypeElement);

                    if (actionDebuff != null)
                    {
                        foreach (BuffManager.DebuffType debuff in actionDebuff.Debuffs)
                        {
                            if (enemy.BuffManager.CanApplyDebuff(debuff))
                            {
                                debuffBonusRating += actionDebuff.ApplyChance * 2;
                            }
                        }
                    }
                }
                // Power is applied once, after the sum.
                damageRating *= power;

                // In the area case, hit count weighs more (3 and 1.5 per hit) than in the
                // single-target case.
                first.Rating = damageRating * 0.5f + actionDamage.HitTimings.Count * 3 + debuffBonusRating;
                middle.Rating = damageRating * 2 + actionDamage.HitTimings.Count * 1.5f + debuffBonusRating;
                last.Rating = damageRating * 3 + debuffBonusRating;
            }


            // DEFENSE APPRECIATION
            if (actionShield != null)
            {
                float power = (actionShield.ShieldAmount + actionShield.ScaleDefense * Monster.CurrentStats.defense) * actionShield.ShieldTimings.Count;
                // This is the share of the acting monster's max health the shield would fill,
                // capped by the room left under max health. It adds 6, 4 and 3 times that share to
                // the three slots.
                float rating = Mathf.Min(power, Monster.MaxHealth - Monster.Shield) / Monster.MaxHealth;

                first.Rating += rating * 6f;
                middle.Rating += rating * 4f;
                last.Rating += rating * 3f;
            }
        }

        else if (action.GetComponent<ActionBuff>() != null)
        {
            ActionBuff actionBuff = action.GetComponent<ActionBuff>();

            // If the buff is applied to one monster
            if (action.TargetType == ETargetType.SingleAlly)
            {
                // The last slot is not set here, so it keeps 0 plus the mana term.
                float bestRating = 0f;
                foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(Monster))
                {                   
                    if (ally.IsDead()) continue;

                    float rating = 0f;
                    foreach (BuffManager.BuffType buff in actionBuff.Buffs)
                    {
                        rating += GetBuffRating(ally, buff);
                    }
                    if (rating > bestRating)
                    {
                        bestRating = rating;
                        // The first and middle slots both take the same best ally.
                        first.Target = ally;
                        middle.Target = ally;
                    }
                }

                    first.Rating = bestRating * 3f;
                    middle.Rating = bestRating * 2.5f;
            }
            else // if the buff is applied to the entire group
            {
                int buffCount = 0;
                float score = 0f;
                float secondaryBuffScore = 0f;

                foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(Monster))
                {
                    if (ally.IsDead()) continue;

                    for (int i = 0; i < actionBuff.Buffs.Count; i++)
                    {
                        BuffManager.BuffType buff = actionBuff.Buffs[i];
                        float rating = GetBuffRating(ally, buff);
                        // The first listed buff counts in full, and the others go into a secondary
                        // total.
                        if (i == 0)
                            score += rating;
                        else
                            secondaryBuffScore += rating;

                        // This counts every ally-and-buff pair that can still be applied.
                        if (ally.BuffManager.CanApplyBuff(buff))
                            buffCount++;
                    }
                }

                // Example: buffCount 4 and SecondaryBuffCount 1 give 4 / 4 = 1.
                float buffWeight = buffCount / (3f + actionBuff.SecondaryBuffCount);

                // Example: score 1.5, secondary 0.6, SecondaryBuffCount 1 and buffWeight 1 give
                // (1.5 + 0.2 + 1) * 2.5 = 6.75, so the middle slot gets 5.4.
                float rate = (score + secondaryBuffScore * actionBuff.SecondaryBuffCount / 3 + buffWeight) * 2.5f;
                first.Rating = rate;
                middle.Rating = rate *= 0.8f;
            }
        }
        else if (action.GetComponent<ActionShield>() != null)
        {
            ActionShield actionShield = action.GetComponent<ActionShield>();

            // If the shield is applied to one monster
            if (action.TargetType == ETargetType.SingleAlly)
            {
                float shieldAmount = (actionShield.ShieldAmount + actionShield.ScaleDefense * Monster.CurrentStats.defense) * actionShield.ShieldTimings.Count;
                foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(Monster))
                {
                    if (ally.IsDead()) continue;

                    // The shield is capped by the ally's room between its current shield and max
                    // health.
                    float shieldToApply = Mathf.Min(shieldAmount, ally.MaxHealth - ally.Shield);
                    float rating = shieldToApply / ally.MaxHealth * 10;
                    // first.Rating starts at 0, so the target stays null unless some ally scores
                    // above 0.
                    if (rating > first.Rating)
                    {
                        first.Rating = rating;
                        first.Target = ally;
                    }
                }
            }
            else // if the shield is applied to the entire group
            {
                float score = 0f;
                float shieldAmount = (actionShield.ShieldAmount + actionShield.ScaleDefense * Monster.CurrentStats.defense) * actionShield.ShieldTimings.Count;
                
                foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(Monster))
                {
                    if (ally.IsDead()) continue;

                    float shieldToApply = Mathf.Min(shieldAmount, ally.MaxHealth - ally.Shield);
                    // The same capped fraction is summed over the group and then scaled by 10.
                    score += shieldToApply / ally.MaxHealth;
                }
                first.Rating = score * 10;
            }
        }

        // Example: a cost of 50 adds 1.0 and a cost of 0 adds 1.5; a cost above 150 makes the term
        // negative.
        first.Rating += 1.5f - action.GetManaCost(Monster) / 100f;
        middle.Rating += 1.5f - action.GetManaCost(Monster) / 100f;
        last.Rating += 1.5f - action.GetManaCost(Monster) / 100f;

        // Ties keep the action that was rated earlier.
        if (first.Rating > BestFirstAction.Rating)
            BestFirstAction = first;
        if (middle.Rating > BestMiddleAction.Rating)
            BestMiddleAction = middle;
        if (last.Rating > BestLastAction.Rating)
            BestLastAction = last;
    }

    /// <summary>
    /// This takes the largest of the magic and attack power across allies. It starts at 0, so it
    /// returns 0 when there are no allies.
    /// </summary>
    private float GetStrongestPowerAmongAllies()
    {
        float power = 0f;
        foreach (Monster monster in CombatController.Instance.GetAlliedMonsters(Monster))
        {
            power = Mathf.Max(power, GetPower(monster.CurrentStats.magic, monster), GetPower(monster.CurrentStats.attack, monster));
        }
        return power;
    }

    private float GetPower(float stat, Monster monster)
    {
        // Example: damageMultiplicator 1, critChance 0.2 and critDamage 0.5 give 1.1, so a stat of
        // 40 yields 44.
        float damageFactor = (monster.CurrentStats.damageMultiplicator) * (1f + monster.CurrentStats.critChance * monster.CurrentStats.critDamage);
        return stat * damageFactor;
    }

    private float GetBuffRating(Monster monster, BuffManager.BuffType buffType)
    {
        // A buff that cannot be applied adds nothing to the rating.
        if (!monster.BuffManager.CanApplyBuff(buffType))
            return 0f;

        float modifier = 1f;
        // Might and Sorcery drop to a quarter when the monster's matching stat, relative to the
        // opposite one, is below 0.7.
        if (buffType == BuffManager.BuffType.Might && monster.GetTypeStatRelativeToOpposite(EDamageType.Physical) < 0.7f)
        {
            modifier = 0.25f;
        }
        else if (buffType == BuffManager.BuffType.Sorcery && monster.GetTypeStatRelativeToOpposite(EDamageType.Magical) < 0.7f)
        {
            modifier = 0.25f;
        }

        // The rating is scaled by the health fraction. Example: 50 of 100 with modifier 1 gives
        // 0.5.
        return modifier * monster.CurrentHealth / monster.MaxHealth;
    }

    public Monster Monster { get; protected set; }

    /// <summary>
    /// These are set only by RateActions and RateAction, and a rating manager reads them.
    /// </summary>
    public RatedAction BestFirstAction { get; protected set; }
    public RatedAction BestMiddleAction { get; protected set; }
    public RatedAction BestLastAction { get; protected set; }
}
