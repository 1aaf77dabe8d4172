/*
 * Heals the caster, a single target or every living member of a target list, once per entry in
 * HealTimings. Start computes a base value from the caster's stats and fills a time-ordered queue,
 * then lets the caster's skills react to it. Update works through the queue by index as its timer
 * passes each entry. PrecalculateHeal runs the same queue logic without playing it, to report the
 * total one monster would receive.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionHeal : ActionModifier
{
    /// <summary>
    /// EnemyHasDebuff makes the whole heal depend on the target carrying the debuff named in the
    /// EnemyHasDebuff field.
    /// </summary>
    public enum EConditionType
    {
        None,
        EnemyHasDebuff
    }

    public float HealAmount;
    public float ScaleHealth;
    public float ScaleAttack;
    public float ScaleDamage;
    public bool HealCaster;
    public bool IsPotion;
    public List<float> HealTimings;
    public EConditionType ConditionType;
    public BuffManager.DebuffType EnemyHasDebuff;
    public GameObject HealAnimElement;
    public float AnimElementDelay;
    public float ActionDurationIncrease;
    public float ScaleMagic    = 1;

    /// <summary>
    /// Counts seconds only while heals are pending and, for damage-scaled heals, only after the
    /// last hit of the sibling ActionDamage.
    /// </summary>
    private float timer;
    private List<HealQueueItem> healQueue = new List<HealQueueItem>();
    private bool startedAnimElement;

    public List<HealQueueItem> HealQueue
    {
        get { return healQueue; }
        protected set { healQueue = value; }
    }

    public int CurrentHeal
    {
        get;
        protected set;
    }

    // Use this for initialization
    private void Start()
    {
        // If the required debuff is missing, Start returns before anything is queued, so Update
        // never heals.
        if (ConditionType == EConditionType.EnemyHasDebuff)
        {
            Monster monster = (Monster)Action.Target;
            if (!monster.BuffManager.HasDebuff(EnemyHasDebuff))
            {
                return;
            }
        }
        CombatController.Instance.ComboMeter.ComboType = ComboMessage.ComboType.Heal;
        // The base value is computed once here and shared by every queued heal; damage-scaled
        // heals are recomputed when they fire.
        float healValue = CalculateBaseHealValue(action.Caster);
        for (int j = 0; j < HealTimings.Count; j++)
        {
            if (HealCaster)
            {
                AddHealToQueue(action.Caster, healValue, HealTimings[j]);
            }
            else if (action.Target is Monster)
            {
                AddHealToQueue((Monster)action.Target, healValue, HealTimings[j]);
            }
            else
            {
                MonsterList monsterList = (MonsterList)action.Target;
                for (int k = 0; k < monsterList.Monsters.Count; k++)
                {
                    Monster monster = monsterList.Monsters[k];
                    if (!monster.IsDead())
                    {
                        // List targets are staggered by 0.2 s per list index, dead entries
                        // included in the count.
                        AddHealToQueue(monster, healValue, HealTimings[j] + k * 0.2f);
                    }
                }
            }
        }
        // The skill managers receive this component after the queue is filled, so they can see the
        // pending heals.
        action.Caster.SkillManager.OnActionHealStarted(this);
        action.Caster.SkillManager.PostActionHealStarted(this);
        action.Duration += ActionDurationIncrease;
    }

    public void AddHealToQueue(Monster target, float healAmount, float healTime)
    {
        HealQueueItem item = new HealQueueItem();
        item.target = target;
        item.healAmount = healAmount;
        item.healTime = healTime;
        HealQueue.Add(item);
    }

    /// <summary>
    /// Binds the given action, caster and target onto this component, queues heals for
    /// precalculateMonster and runs the skill hooks. It then sums every queue entry aimed at that
    /// monster, rounding each entry separately after the heal multiplier. Afterwards the
    /// component's action is null, the passed action's Caster and Target are null and the queue is
    /// empty.
    /// </summary>
    public int PrecalculateHeal(BaseAction action, Monster initiator, ITargetable target, Monster precalculateMonster)
    {
        this.action = action;
        action.Caster = initiator;
        action.Target = target;
        CurrentHeal = 0;
        int totalHealAmount = 0;

        float healValue = CalculateBaseHealValue(initiator);
        for (int j = 0; j < HealTimings.Count; j++)
        {
            AddHealToQueue(precalculateMonster, healValue, HealTimings[j]);
        }
        action.Caster.SkillManager.OnActionHealStarted(this);
        action.Caster.SkillManager.PostActionHealStarted(this);

        for (int i = 0; i < healQueue.Count; i++)
        {
            if (healQueue[i].target == precalculateMonster)
            {
                totalHealAmount += Mathf.RoundToInt(healQueue[i].healAmount * action.Caster.CurrentStats.healMultiplicator);
            }
        }

        this.action = null;
        action.Caster = null;
        action.Target = null;
        HealQueue.Clear();

        return totalHealAmount;
    }

    protected float CalculateBaseHealValue(Monster initiator)
    {
        initiator.CalculateCurrentStats();
        // Example: HealAmount 10, ScaleMagic 1 with magic 20, and ScaleHealth 0.1 with MaxHealth
        // 200 give 10 + 20 + 20 = 50.
        float healValue = HealAmount + ScaleMagic * initiator.CurrentStats.magic + ScaleHealth * initiator.MaxHealth + ScaleAttack * initiator.CurrentStats.attack;
        ActionDamage damageAction = GetComponent<ActionDamage>();
        if (damageAction != null && ScaleDamage > 0)
        {
            healValue += damageAction.DamageDealt * ScaleDamage;
        }

        // Potion heals are multiplied once by each living ally's potion multiplier in turn, so two
        // allies at 1.2 give 1.44×.
        if (IsPotion)
        {
            List<Monster> monsters = CombatController.Instance.GetAlliedMonsters(action.Caster);
            foreach (Monster monster in monsters)
            {
                if (!monster.IsDead())
                {
                    healValue *= monster.SkillManager.GetPotionMultiplier();
                }
            }
        }
        return healValue;
    }

    // Update is called once per frame
    private void Update()
    {
        // The queue is consumed strictly in index order and at most one heal fires per frame, so
        // an entry waits for every entry before it.
        if (CurrentHeal < HealQueue.Count)
        {
            if (ScaleDamage > 0)
            {
                // Damage-scaled heals hold here until the damage action's hit timer reaches its
                // final hit timing, so DamageDealt is complete when the heal is recomputed.
                if (GetComponent<ActionDamage>().HitTimer < GetComponent<ActionDamage>().HitTimings[GetComponent<ActionDamage>().HitTimings.Count - 1])
                {
                    return;
                }
            }

            timer += Time.deltaTime;
            HealQueueItem healItem = HealQueue[CurrentHeal];
            if (timer > healItem.healTime)
            {
                if (ScaleDamage > 0)
                {                    
                    HealMonster(healItem.target, CalculateBaseHealValue(Action.Caster));
                }
                else
                {
                    HealMonster(healItem.target, healItem.healAmount);
                }
                CurrentHeal++;
            }
            
            // The heal animation element plays once, at the caster, after AnimElementDelay, and
            // only while heals are still pending.
            if (HealAnimElement != null && !startedAnimElement && timer > AnimElementDelay)
            {
                AnimElement.PlayAnimElement(HealAnimElement, Action.Caster.transform.position);
                startedAnimElement = true;
            }
        }
    }

    private void HealMonster(Monster monster, float healAmount)
    {
        bool isCrit = false;
        
        if (action.Caster.SkillManager.HasPassiveSkill(typeof(PassiveCriticalHeal)))
        {
            // A crit roll happens only with the PassiveCriticalHeal skill. The chance is
            // critChance plus the skill bonus for this target.
            isCrit = UnityEngine.Random.Range(0f, 1) <= action.Caster.CurrentStats.critChance + action.Caster.SkillManager.GetCritChanceBonus(monster, this);
        }

        if (isCrit)
        {
            // With critDamage 0.5 a crit heal is 1.5 times the amount.
            healAmount *= 1 + action.Caster.CurrentStats.critDamage;
        }

        if (monster.IsKeeperMonster)
        {
            GameController.Instance.Combat.ComboMeter.TriggerHit();
        }

        // The heal multiplier is applied last, then rounded to a whole number.
        monster.Heal(action.Caster, Mathf.RoundToInt(healAmount * action.Caster.CurrentStats.GetHealMultiplicator(action.Caster)), playSFX: true, isCritical: isCrit);
    }

    /// <summary>
    /// Builds text such as "3 x (10 + 50% Magic)" followed by the target wording and the optional
    /// debuff condition. It starts on a new line when the action also deals damage, so it follows
    /// the damage text.
    /// </summary>
    public string GetTooltip(BaseAction action)
    {
        string tooltip = string.Empty;
        string tooltipValue = string.Empty;

        if (action.GetComponent<ActionDamage>() != null)
        {
            tooltip += "\n";
        }

        if (HealTimings.Count > 1)
        {
            tooltipValue += HealTimings.Count + " x ";
        }

        // Parentheses wrap the value only when a flat amount is combined with at least one scaling
        // term.
        if (HealAmount > 0)
        {
            if (ScaleMagic > 0 || ScaleHealth > 0 || ScaleAttack > 0 || ScaleDamage > 0)
            {
                tooltipValue += "(";
            }
        }

        if (HealAmount > 0)
        {
            tooltipValue += GameDefines.FormatTextAsInfo(HealAmount.ToString());
        }

        if (ScaleMagic > 0)
        {
            tooltipValue += " + " + GameDefines.FormatTextAsInfo((ScaleMagic * 100).ToString() + "% ") + Utils.LOCA("Magic", ELoca.UI);
        }
        if (ScaleHealth > 0)
        {
            tooltipValue += " + " + GameDefines.FormatTextAsInfo((ScaleHealth * 100).ToString() + "% ") + Utils.LOCA("Max Health", ELoca.UI);
        }
        if (ScaleAttack > 0)
        {
            tooltipValue += " + " + GameDefines.FormatTextAsInfo((ScaleAttack * 100).ToString() + "% ") + Utils.LOCA("Attack", ELoca.UI);
        }
        if (ScaleDamage > 0)
        {
            tooltipValue += string.Format(Utils.LOCA("{0} of the damage dealt", ELoca.UI), GameDefines.FormatTextAsInfo((ScaleDamage * 100).ToString() + "% "));
        }

        if (HealAmount > 0)
        {
            if (ScaleMagic > 0 || ScaleHealth > 0 || ScaleAttack > 0 || ScaleDamage > 0)
            {
                tooltipValue += ")";
            }
        }

        if (HealCaster)
        {
            tooltip += string.Format(Utils.LOCA("Heal self for {0}", ELoca.UI), tooltipValue);
        }
        else if (action.TargetType == ETargetType.SingleAlly || action.TargetType == ETargetType.DeadAlly)
        {
            tooltip += string.Format(Utils.LOCA("Heal target for {0}", ELoca.UI), tooltipValue);
        }
        else
        {
            tooltip += string.Format(Utils.LOCA("Heal all for {0}", ELoca.UI), tooltipValue);
        }

        if (ConditionType == EConditionType.EnemyHasDebuff)
        {
            tooltip += " " + string.Format(Utils.LOCA("if the enemy has {0} (Debuff)", ELoca.UI), GameDefines.FormatTextAsInfo(BuffManager.GetDebuffName(EnemyHasDebuff)));
        }

        return tooltip;
    }

    /// <summary>
    /// Value type: queue entries are stored and read by value.
    /// </summary>
    public struct HealQueueItem
    {
        public Monster target;
        public float healAmount;
        public float healTime;
    }
}
