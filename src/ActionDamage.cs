/*
 * Deals an action's damage as a series of timed hits. Start captures a base multiplier and queues
 * one hit per timing for each living target. It then lets every ActionModifier on the object, plus
 * the caster's buffs and skills, add or change hits before targets are notified. Update plays the
 * time-sorted queue one hit per frame as HitTimer passes each hit time. HitMonster turns a queued
 * base value into final damage through spread, crit, dodge, skill hooks and defense.
 * PrecalculateDamage runs the same chain without randomness or side effects to predict a total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionDamage : ActionModifier
{
    public List<float> HitTimings;
    public EElement Element;
    public EDamageType Type;
    public float CritDamageBonus;
    public float DefenseBypass;
    public bool TriggersBleed;
    public float DamageMultiplicator = 1;
    public float FlashDuration = 0.4f;
    public float MultipleEnemiesDelay = 0.2f;
    public bool PlayHitAnimation = true;
    /// <summary>
    /// AddDamageToQueue keeps this list sorted by hitTime, and CurrentHit indexes the next entry to
    /// play.
    /// </summary>
    protected List<DamageQueueItem> damageQueue = new List<DamageQueueItem>();

    public List<DamageQueueItem> DamageQueue
    {
        get
        {
            return damageQueue; 
        }
        protected set
        {
            damageQueue = value;
        }
    }

    public int CurrentHit
    {
        get;
        protected set;
    }

    public float HitTimer
    {
        get;
        protected set;
    }
    public EElement TypeElement
    {
        // Maps the damage type onto the physical or magical element value that is passed alongside
        // Element to hits and damage multipliers.
        get { return Type == EDamageType.Physical ? EElement.Pyhsical : EElement.Magical; }
    }
    public float BaseAttackMultiplier
    {
        get;
        set;
    }

    public float DamageDealt
    {
        get;
        set;
    }

    void Start()
    {
        CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.Damage;
        // This is computed once before any hit is queued, so every hit of the action uses the
        // multiplier as it stood at start.
        BaseAttackMultiplier = CalculateBaseAttackMultiplier(Action.Caster);
        for (int i = 0; i < HitTimings.Count; i++)
        {
            if (Action.Target is Monster)
            {
                AddDamageToQueue((Monster)Action.Target, DamageMultiplicator * GetAttackStatValue(), HitTimings[i]);
            }
            else
            {
                MonsterList monsters = (MonsterList)Action.Target;
                for (int k = 0; k < monsters.Monsters.Count; k++)
                {
                    Monster target = monsters.Monsters[k];
                    if (!target.IsDead())
                    {
                        // Later targets are delayed by their list index times
                        // MultipleEnemiesDelay, dead slots included. Timing 0.3 with delay 0.2
                        // lands at 0.3, 0.5 and 0.7 for indexes 0 to 2.
                        AddDamageToQueue(target, DamageMultiplicator * GetAttackStatValue(), HitTimings[i] + (k * MultipleEnemiesDelay));
                    }
                }
            }
        }

        // The array also contains this component, since it is an ActionModifier too; modifiers
        // such as ActionConditionalDamage add hits here.
        ActionModifier[] actionModifiers = GetComponents<ActionModifier>();
        foreach (ActionModifier actionModifier in actionModifiers)
        {
            actionModifier.OnActionDamageStarted(this);
        }

        // false marks a real cast, while PrecalculateDamage passes true.
        Action.Caster.BuffManager.OnActionDamageStarted(this, false);
        Action.Caster.SkillManager.OnActionDamageStarted(this);

        // TriggerOnTarget is handed to ExecuteOnTargets only after the queue is complete, so each
        // target's BuffManager learns it is attacked.
        ExecuteOnTargets(TriggerOnTarget, 0f);
        Action.Caster.SkillManager.PostActionDamageStarted(this);
    }

    protected void TriggerOnTarget(Monster target)
    {
        target.BuffManager.OnTargetedByActionDamage(this);
    }

    public int PrecalculateDamage(BaseAction action, bool isCritical, Monster initiator, ITargetable target, Monster precalculateMonster)
    {
        // Borrows this component for a preview. The action, caster and target are set only for
        // this call and are cleared, together with the queue, before returning.
        this.action = action;
        action.Caster = initiator;
        action.Target = target;
        CurrentHit = 0;
        int damage = 0;

        BaseAttackMultiplier = CalculateBaseAttackMultiplier(Action.Caster);
        for (int i = 0; i < HitTimings.Count; i++)
        {
            // Only precalculateMonster is queued, so multi-target delays do not apply.
            AddDamageToQueue(precalculateMonster, DamageMultiplicator * GetAttackStatValue(), HitTimings[i]);
        }

        ActionModifier[] actionModifiers = GetComponents<ActionModifier>();
        foreach (ActionModifier actionModifier in actionModifiers)
        {
            actionModifier.OnActionDamageStarted(this);
        }

        action.Caster.BuffManager.OnActionDamageStarted(this, true);
        action.Caster.SkillManager.OnActionDamageStarted(this);

        ExecuteOnTargets(TriggerOnTarget, 0f);

        Action.Caster.SkillManager.PostActionDamageStarted(this);

        ActionDebuff debuffAction = action.GetComponent<ActionDebuff>();
        // Debuff hooks are simulated only when the debuff is certain, so skills reacting to it are
        // reflected in the preview.
        if (debuffAction != null && debuffAction.ApplyChance == 1)
        {
            foreach (BuffManager.DebuffType debuffType in debuffAction.Debuffs)
            {
                action.Caster.SkillManager.OnApplyDebuffToEnemy(action.Caster, action, precalculateMonster, debuffType);
            }
        }

        for (int i = 0; i < DamageQueue.Count; i++)
        {
            if (DamageQueue[i].target == precalculateMonster)
            {
                // Each matching entry runs through HitMonster in preview mode, and its rounded
                // result is scaled by the target's element multiplier. CurrentHit still counts
                // every entry, so hooks that read it see the right index.
                int dmg = HitMonster(DamageQueue[i].target, DamageQueue[i].baseDamage, DamageQueue[i].isDoubleStrike, true, isCritical);
                damage += Mathf.RoundToInt(dmg * DamageQueue[i].target.SkillManager.GetDamageMultiplier(this.Element, this.TypeElement));
            }
            CurrentHit++;
        }
        this.action = null;
        action.Caster = null;
        action.Target = null;
        DamageQueue.Clear();
        return damage;
    }

    public float GetAttackStatValue()
    {
        if (Type == EDamageType.Physical)
        {
            return Action.Caster.CurrentStats.attack;
        }
        return Action.Caster.CurrentStats.magic;
    }

    public void AddDamageToQueue(Monster target, float baseDamage, float hitTime, GameObject particleEffect = null, bool isDoubleStrike = false)
    {
        DamageQueueItem queueItem = new DamageQueueItem();
        queueItem.target = target;
        queueItem.baseDamage = baseDamage;
        queueItem.hitTime = hitTime;
        queueItem.particleEffect = particleEffect;
        queueItem.isDoubleStrike = isDoubleStrike;

        // A new hit is inserted before the first strictly later one, so equal times keep insertion
        // order. Into times 0.2 and 0.5, a new 0.5 goes last and a 0.3 goes to index 1.
        for (int i = 0; i < damageQueue.Count; i++)
        {
            if (DamageQueue[i].hitTime > hitTime)
            {
                DamageQueue.Insert(i, queueItem);
                return;
            }
        }

        DamageQueue.Add(queueItem);
    }

    void Update()
    {
        // At most one hit plays per frame, and HitTimer stops advancing once every queued hit has
        // played.
        if (CurrentHit < DamageQueue.Count)
        {
            HitTimer += Time.deltaTime;
            DamageQueueItem damageQueueItem = DamageQueue[CurrentHit];

            if (HitTimer > damageQueueItem.hitTime)
            {
                HitMonster(damageQueueItem.target, damageQueueItem.baseDamage, damageQueueItem.isDoubleStrike, false, false);

                if (damageQueueItem.particleEffect != null)
                {
                    GameObject particleEffect = GameObject.Instantiate(damageQueueItem.particleEffect);
                    // The effect is placed 4 units toward negative z from the target and removes
                    // itself through ParticleAutoDestroyer.
                    particleEffect.transform.position = damageQueueItem.target.transform.position + new Vector3(0, 0, -4f);
                    particleEffect.AddComponent<ParticleAutoDestroyer>();
                }
                CurrentHit++;
            }
        }
    }

    protected float CalculateBaseAttackMultiplier(Monster attacker)
    {
        // Stats are recalculated first so the product uses current values.
        attacker.CalculateCurrentStats();

        float baseAttackMultiplien = 1;
        baseAttackMultiplien *= attacker.CurrentStats.damageMultiplicator;
        baseAttackMultiplien *= GameController.Instance.Combat.ComboMeter.GetDamageMultiplicator();
        baseAttackMultiplien *= attacker.BuffManager.GetAttackDamageMultiplier(Type);

        return baseAttackMultiplien;
    }

    protected int HitMonster(Monster target, float damageMultiplier, bool isDoubleStrike, bool precalculation, bool precalculationCritical)
    {
        bool isCritical = false;
        // damageMultiplier is the queued base value. For example, attack 50 times
        // DamageMultiplicator 1.2 gives 60, and BaseAttackMultiplier 1.5 makes 90.
        float result = BaseAttackMultiplier * damageMultiplier;

        if (precalculation)
        {
            // Previews use the ends of the real 3% spread: the top for the crit case and the
            // bottom for the normal case.
            if (precalculationCritical)
            {
                result *= 1.03f;
            }
            else
            {
                result *= 0.97f;
            }
            isCritical = precalculationCritical;
        }
        else
        {
            result *= UnityEngine.Random.Range(0.97f, 1.03f);
            // Crit chance sums the caster's stat and its skill bonus against this target; because
            // Range includes 1, a sum of 1 or more always crits.
            isCritical = UnityEngine.Random.Range(0f, 1f) <= Action.Caster.CurrentStats.critChance + action.Caster.SkillManager.GetCritChanceBonus(target, this);
        }

        // skip damage when target dodged attack
        bool dodged = false;
        if (!precalculation)
        {
            // A failed TryHittingEnemy short-circuits, so TryDodging is then not called. Either
            // way the hit becomes a non-critical 0 that skips the skill hooks, defense and on-hit
            // debuff but still reaches target.Hit.
            if (!action.Caster.BuffManager.TryHittingEnemy() || target.TryDodging(Type))
            {
                result = 0f;
                isCritical = false;
                dodged = true;
            }
        }

        if (!dodged)
        {
            if (isCritical)
            {
                // Crit damage is added to 1, so critDamage 0.5 plus CritDamageBonus 0.25
                // multiplies the result by 1.75.
                result *= 1 + action.Caster.CurrentStats.critDamage + CritDamageBonus;
            }
            // Caster and ally skill hooks can rewrite result by ref before defense is applied.
            Action.Caster.SkillManager.OnActionDamageHit(this, target, ref result, isCritical);

            foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(action.Caster))
            {
                ally.SkillManager.OnAllyActionDamageHit(this, target, ref result, isCritical);
            }

            result = CalculateDamage(result, target);

            if (!precalculation)
            {
                // The target's own hook runs after defense and only for real hits.
                target.SkillManager.OnBeingHit(this, Action.Caster, ref result);

                ActionDebuffOnHit debuffOnHit = GetComponent<ActionDebuffOnHit>();
                if (debuffOnHit != null)
                {
                    debuffOnHit.ApplyDebuff(target);
                }
            }
        }

        int roundedResult = Mathf.RoundToInt(result);

        if (precalculation)
        {
            // Previews end here, so no health change, combo, bleed or post-hit hook happens.
            return roundedResult;
        }

        roundedResult = target.Hit(roundedResult, isCritical, Element, TypeElement, FlashDuration, true, PlayHitAnimation, isDoubleStrike);

        // DamageDealt totals the values target.Hit returns, not the computed result.
        DamageDealt += roundedResult;

        if (action.Caster.IsKeeperMonster)
        {
            GameController.Instance.Combat.ComboMeter.TriggerHit();
        }

        if (isCritical && TriggersBleed)
        {
            BleedBuff bleedBuff = (BleedBuff)target.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Bleed, 1);
            // Bleed gets 15% of the float damage after defense, so a result of 80 adds 12.
            bleedBuff.AddDamage(Mathf.RoundToInt(0.15f * result));
        }

        Action.Caster.SkillManager.OnActionDamagePostHit(this, target, roundedResult, isCritical);

        return roundedResult;
    }

    protected float CalculateDamage(float baseDamage, Monster target)
    {
        // Both bypass sources cut the defense reduction. Reduction 0.4 with bypass 0.25 leaves
        // 0.3, so damage keeps 70% before the target's stat and buff multipliers.
        float damageReductionByDefense = target.GetDamageReduction() * (1f - Action.Caster.CurrentStats.DefenseBypass - DefenseBypass);
        baseDamage *= 1f - damageReductionByDefense;
        baseDamage *= target.CurrentStats.damageReduction;
        baseDamage *= target.BuffManager.GetDamageReductionMultiplier();
        return baseDamage;
    }

    public DamageQueueItem GetLastDamageQueueItemForMonster(Monster monster)
    {
        // Searching from the end returns the latest-timed entry for the monster; if there is none,
        // the default item has a null target.
        for (int i = damageQueue.Count - 1; i >= 0; i--)
        {
            if (damageQueue[i].target == monster)
            {
                return damageQueue[i];
            }
        }
        return default(DamageQueueItem);
    }

    public string GetTooltip(BaseAction action)
    {
        if (GetComponent<ActionShieldBurst>() != null)
        {
            string typeElement = GetDamageTypeAsString() + " (" + GameDefines.GetElementAsString(Element) + ")";
            string shieldMultiplicator = GameDefines.FormatTextAsInfo(GetComponent<ActionShieldBurst>().Multiplicator * 100 + "%");
            return string.Format(Utils.LOCA("Expends all Shield to deal {0} damage to a single enemy equal to {1} of the Shield strength", ELoca.UI), typeElement, shieldMultiplicator);
        }

        // Two hits at 0.5 read 2 x 50% (100%) physical, and the summed share appears only for
        // several hits.
        string plus = HitTimings.Count > 1 ? "(" + (HitTimings.Count * DamageMultiplicator * 100) + "%) " : string.Empty;
        string hitCount = GameDefines.FormatTextAsInfo(HitTimings.Count.ToString()) + " x " + GameDefines.FormatTextAsInfo((DamageMultiplicator * 100) + "% ") + plus + GetDamageTypeAsString();
        string tooltip = hitCount + " " + Utils.LOCA("damage", ELoca.UI) + " (" + GameDefines.GetElementAsString(Element) + ")";

        bool didWrite = false;

        // One newline starts the extras line, and didWrite puts a comma between the items written
        // after it.
        if (action.TargetType == ETargetType.AllEnemies || TriggersBleed || CritDamageBonus > 0 || DefenseBypass > 0)
        {
            tooltip += "\n";
        }

        if (action.TargetType == ETargetType.AllEnemies)
        {
            tooltip += Utils.LOCA("hits all enemies", ELoca.UI);
            didWrite = true;
        }

        if (TriggersBleed)
        {
            if (didWrite)
            {
                tooltip += ", ";
            }
            tooltip += GameDefines.ReplaceTextHighlights(Utils.LOCA("Critical Hits apply {Bleed} stacks", ELoca.UI));
            didWrite = true;
        }

        if (CritDamageBonus > 0)
        {
            if (didWrite)
            {
                tooltip += ", ";
            }
            tooltip += GameDefines.ReplaceTextHighlights(Utils.Format(Utils.LOCA("Critical Damage +{0%}", ELoca.UI), CritDamageBonus));
            didWrite = true;
        }

        if (DefenseBypass > 0)
        {
            if (didWrite)
            {
                tooltip += ", ";
            }
            tooltip += GameDefines.ReplaceTextHighlights(Utils.Format(Utils.LOCA("ignores {0%} of the target's Defense damage reduction value", ELoca.UI), DefenseBypass));
            didWrite = true;
        }

        return tooltip;
    }

    public string GetDamageTypeAsString()
    {
        if (Type == EDamageType.Physical)
        {
            return Utils.LOCA("physical", ELoca.UI);
        }
        return Utils.LOCA("magical", ELoca.UI);
    }

    public struct DamageQueueItem
    {
        public Monster target;
        public float baseDamage;
        public float hitTime;
        public Type src;
        public GameObject particleEffect;
        public bool isDoubleStrike;
    }
}
