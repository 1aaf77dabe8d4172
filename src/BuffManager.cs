/// <summary>
/// Tracks the buffs, debuffs and special buffs on the Monster attached to the same GameObject, and
/// turns them into combat numbers and extra events. Buff and debuff stacks are plain per-type
/// counters, indexed by enum value. Each stack cap is 1 plus bonuses from the monster's allies (for
/// buffs) or its opponents (for debuffs). Special buffs are objects in a list, and most combat
/// hooks are forwarded to them. Combat code calls in at set points: CombatStart, the action-damage
/// hooks, TriggerUpkeepEffects at turn start and EndCombatRound. Adds and removes recalculate the
/// monster's stats and raise the matching delegate.
/// </summary>
public class BuffManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Values are explicit so each member's number is its index into CurrentBuffs; BuffTypeCount
    /// must stay equal to the member count.
    /// </summary>
    public enum BuffType
    {
        Might = 0,
        Sorcery = 1,
        Glory = 2,
        Sidekick = 3,
        Channel = 4,
        Regeneration = 5,
        Agility = 6,
        SpellShield = 7,
        Barrier = 8
    }

    /// <summary>
    /// Members take implicit values 0 to 5 and serve as indices into CurrentDebuffs, so
    /// DebuffTypeCount must match the member count.
    /// </summary>
    public enum DebuffType
    {
        Weakness,
        Shock,
        Poison,
        Chill,
        Burn,
        ArmorBreak
    }

    /// <summary>
    /// Each member is mapped to its own SpecialBuff subclass by CreateSpecialBuff.
    /// </summary>
    public enum ESpecialBuff
    {
        Infinity,
        Champion,
        Charge,
        Bleed,
        Weakness,
        Resistance,
        Wound,
        Age,
        Blind
    }

    public delegate void BuffStateChangedFunction(BuffManager.BuffType buffType);

    public delegate void DebuffStateChangedFunction(BuffManager.DebuffType buffType);

    public delegate void SpecialBuffStateChanged();

    public delegate void BuffsCleared();

    /// <summary>
    /// Sizes CurrentBuffs and bounds every loop that casts an index back to BuffType.
    /// </summary>
    public static readonly int BuffTypeCount = 9;

    public static readonly int DebuffTypeCount = 6;

    /// <summary>
    /// The add and remove delegates below are null-checked before being raised.
    /// </summary>
    public BuffManager.BuffStateChangedFunction OnBuffAdded;

    public BuffManager.DebuffStateChangedFunction OnDebuffAdded;

    public BuffManager.BuffStateChangedFunction OnBuffRemoved;

    public BuffManager.DebuffStateChangedFunction OnDebuffRemoved;

    public BuffManager.SpecialBuffStateChanged OnSpecialBuffsChanged;

    public BuffManager.BuffsCleared OnBuffsCleared;

    /// <summary>
    /// Stack count per BuffType, indexed by its enum value; a count of 0 means the buff is absent.
    /// </summary>
    private int[] CurrentBuffs;

    /// <summary>
    /// Stack count per DebuffType, indexed by its enum value.
    /// </summary>
    private int[] CurrentDebuffs;

    private Monster monster;

    /// <summary>
    /// This counter and the next three count how often each damage-over-time or regeneration effect
    /// has fired in the current upkeep. TriggerUpkeepEffects resets them, so only the first firing
    /// deals full value and every later one is halved.
    /// </summary>
    private int poisonTriggerCounter;

    private int burnTriggerCounter;

    private int congealTriggerCounter;

    private int regenTriggerCounter;

    /// <summary>
    /// Reset to 0 by TriggerUpkeepEffects; in this class it is otherwise only exposed for other
    /// code to set and read.
    /// </summary>
    public int ChargeStackAtStartOfAttack { get; set; }

    /// <summary>
    /// Holds at most one entry per type when entries come through AddSpecialBuff.
    /// AddElementalResistance and AddElementalWeakness always insert a new entry.
    /// </summary>
    public System.Collections.Generic.List<SpecialBuff> SpecialBuffs { get; protected set; }

    /// <summary>
    /// Sums the stack counts rather than the number of distinct buff types, the same total as
    /// GetTotalBuffCount.
    /// </summary>
    public int BuffCount
    {
        get
        {
            int totalStacks = 0;
            for (int i = 0; i < BuffManager.BuffTypeCount; i++)
            {
                totalStacks += GetBuffStacks((BuffManager.BuffType)i);
            }
            return totalStacks;
        }
    }

    /// <summary>
    /// Both arrays must exist before any other member runs, because every query and add indexes
    /// them directly.
    /// </summary>
    private void Awake()
    {
        CurrentBuffs = new int[BuffManager.BuffTypeCount];
        CurrentDebuffs = new int[BuffManager.DebuffTypeCount];
        SpecialBuffs = new System.Collections.Generic.List<SpecialBuff>();
        monster = GetComponent<Monster>();
    }

    /// <summary>
    /// Zeroes the stack counters only. Special buffs are kept, no stats are recalculated and no
    /// delegate is raised.
    /// </summary>
    public void CombatStart()
    {
        for (int i = 0; i < CurrentBuffs.Length; i++)
        {
            CurrentBuffs[i] = 0;
        }
        for (int i = 0; i < CurrentDebuffs.Length; i++)
        {
            CurrentDebuffs[i] = 0;
        }
    }

    /// <summary>
    /// An existing entry of the same type gains the stacks; otherwise a new one is created with
    /// exactly that stack count. Skills are told about the added stacks only when triggerEffects is
    /// true, while stats are always recalculated.
    /// </summary>
    public SpecialBuff AddSpecialBuff(BuffManager.ESpecialBuff buff, int stacks = 1, bool triggerEffects = true)
    {
        SpecialBuff specialBuff = GetSpecialBuff(buff);
        if (specialBuff == null)
        {
            specialBuff = BuffManager.CreateSpecialBuff(buff);
            specialBuff.Stacks = stacks;
            specialBuff.BuffType = buff;
            SpecialBuffs.Add(specialBuff);
        }
        else
        {
            specialBuff.Stacks += stacks;
        }
        if (triggerEffects)
        {
            monster.SkillManager.OnReceiveSpecialBuff(buff, stacks);
        }
        monster.CalculateCurrentStats();
        OnSpecialBuffsChanged();
        return specialBuff;
    }

    /// <summary>
    /// Always inserts a fresh entry at index 1, even if a Resistance entry already exists. Stats
    /// are not recalculated here.
    /// </summary>
    public void AddElementalResistance(EElement element)
    {
        SpecialBuff specialBuff = BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Resistance);
        specialBuff.BuffType = BuffManager.ESpecialBuff.Resistance;
        ((ResistanceBuff)specialBuff).Resistance = element;
        SpecialBuffs.Insert(1, specialBuff);
        OnSpecialBuffsChanged();
    }

    /// <summary>
    /// Inserts at the front of the list, so this entry is visited first by every loop over
    /// SpecialBuffs. Stats are not recalculated here.
    /// </summary>
    public void AddElementalWeakness(EElement element)
    {
        SpecialBuff specialBuff = BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Weakness);
        specialBuff.BuffType = BuffManager.ESpecialBuff.Weakness;
        ((WeaknessBuff)specialBuff).Weakness = element;
        SpecialBuffs.Insert(0, specialBuff);
        OnSpecialBuffsChanged();
    }

    /// <summary>
    /// Returns a fresh, unconfigured instance; callers set BuffType and stacks themselves. An
    /// unmapped value yields null.
    /// </summary>
    public static SpecialBuff CreateSpecialBuff(BuffManager.ESpecialBuff buff)
    {
        switch (buff)
        {
            case BuffManager.ESpecialBuff.Infinity:
                return new InfinityBuff();
            case BuffManager.ESpecialBuff.Champion:
                return new ChampionBuff();
            case BuffManager.ESpecialBuff.Charge:
                return new ChargeBuff();
            case BuffManager.ESpecialBuff.Bleed:
                return new BleedBuff();
            case BuffManager.ESpecialBuff.Resistance:
                return new ResistanceBuff();
            case BuffManager.ESpecialBuff.Weakness:
                return new WeaknessBuff();
            case BuffManager.ESpecialBuff.Wound:
                return new WoundBuff();
            case BuffManager.ESpecialBuff.Age:
                return new AgeBuff();
            case BuffManager.ESpecialBuff.Blind:
                return new BlindBuff();
            default:
                return null;
        }
    }

    /// <summary>
    /// A stacks value of 0 removes the first entry of that type outright. Otherwise its stacks are
    /// reduced, and it is removed once they reach 0 or below, e.g. 3 stacks minus 5 removes it. The
    /// loop breaks right after removing, so the enumerator is never advanced over a changed list.
    /// </summary>
    public void RemoveSpecialBuff(BuffManager.ESpecialBuff buff, int stacks = 0)
    {
        foreach (SpecialBuff specialBuff in SpecialBuffs)
        {
            if (specialBuff.BuffType == buff)
            {
                if (stacks == 0)
                {
                    SpecialBuffs.Remove(specialBuff);
                }
                else
                {
                    specialBuff.Stacks -= stacks;
                    if (specialBuff.Stacks <= 0)
                    {
                        SpecialBuffs.Remove(specialBuff);
                    }
                }
                break;
            }
        }
        monster.CalculateCurrentStats();
        OnSpecialBuffsChanged();
    }

    /// <summary>
    /// Linear search that returns the first entry whose BuffType matches, or null.
    /// </summary>
    public SpecialBuff GetSpecialBuff(BuffManager.ESpecialBuff buff)
    {
        foreach (SpecialBuff specialBuff in SpecialBuffs)
        {
            if (specialBuff.BuffType == buff)
            {
                return specialBuff;
            }
        }
        return null;
    }

    /// <summary>
    /// Every applicable type draws a uniform roll and the highest roll wins, which picks uniformly
    /// among the types still under their cap. If none qualify, Sidekick is passed to AddBuff, which
    /// then adds no stack but still raises OnBuffAdded.
    /// </summary>
    public BuffManager.BuffType AddRandomBuff()
    {
        BuffManager.BuffType chosen = BuffManager.BuffType.Sidekick;
        float best = 0f;
        for (int i = 0; i < BuffManager.BuffTypeCount; i++)
        {
            if (CanApplyBuff((BuffManager.BuffType)i))
            {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll > best)
                {
                    best = roll;
                    chosen = (BuffManager.BuffType)i;
                }
            }
        }
        AddBuff(chosen);
        return chosen;
    }

    /// <summary>
    /// Starting best at -1 means any eligible type's roll beats it, so a value of best at 0 or more
    /// shows that at least one type was eligible. When none are, outDebuff is left as Weakness and
    /// false is returned without adding anything.
    /// </summary>
    public bool AddRandomDebuff(out BuffManager.DebuffType outDebuff)
    {
        BuffManager.DebuffType chosen = BuffManager.DebuffType.Weakness;
        float best = -1f;
        for (int i = 0; i < BuffManager.DebuffTypeCount; i++)
        {
            if (CanApplyDebuff((BuffManager.DebuffType)i))
            {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll > best)
                {
                    best = roll;
                    chosen = (BuffManager.DebuffType)i;
                }
            }
        }
        outDebuff = chosen;
        if (best >= 0f)
        {
            AddDebuff(chosen);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Chooses uniformly among the debuff types that have at least one stack, whatever their
    /// counts, and removes one stack of it. Nothing happens when no debuff is present.
    /// </summary>
    public void RemoveRandomDebuff()
    {
        BuffManager.DebuffType chosen = BuffManager.DebuffType.Weakness;
        float best = -1f;
        for (int i = 0; i < CurrentDebuffs.Length; i++)
        {
            if (CurrentDebuffs[i] > 0)
            {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll > best)
                {
                    best = roll;
                    chosen = (BuffManager.DebuffType)i;
                }
            }
        }
        if (best >= 0f)
        {
            RemoveDebuff(chosen);
        }
    }

    /// <summary>
    /// Same selection as RemoveRandomDebuff, applied to buffs: one stack of a uniformly chosen
    /// present buff is removed.
    /// </summary>
    public void RemoveRandomBuff()
    {
        BuffManager.BuffType chosen = BuffManager.BuffType.Might;
        float best = -1f;
        for (int i = 0; i < CurrentBuffs.Length; i++)
        {
            if (CurrentBuffs[i] > 0)
            {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll > best)
                {
                    best = roll;
                    chosen = (BuffManager.BuffType)i;
                }
            }
        }
        if (best >= 0f)
        {
            RemoveBuff(chosen);
        }
    }

    /// <summary>
    /// Dead monsters are ignored entirely. With the PassiveBrawnOverBrains skill, Sorcery is turned
    /// into Might before the cap check, so the stack lands on Might. OnBuffAdded is raised even
    /// when the cap stops the stack from being added.
    /// </summary>
    public void AddBuff(BuffManager.BuffType type)
    {
        if (monster.IsDead())
        {
            return;
        }
        if (type == BuffManager.BuffType.Sorcery && monster.SkillManager.HasPassiveSkill(typeof(PassiveBrawnOverBrains)))
        {
            type = BuffManager.BuffType.Might;
        }
        if (CanApplyBuff(type))
        {
            // The stack is counted before equipment and skills are notified, so their handlers
            // already see the new count.
            CurrentBuffs[(int)type]++;
            monster.Equipment.OnReceiveBuff();
            monster.SkillManager.OnReceiveBuff(type);
            monster.CalculateCurrentStats();
        }
        if (OnBuffAdded != null)
        {
            OnBuffAdded(type);
        }
    }

    public bool CanApplyAnyBuff()
    {
        for (int i = 0; i < BuffManager.BuffTypeCount; i++)
        {
            if (CanApplyBuff((BuffManager.BuffType)i))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The cap is computed again from the current allies on every call, so it can drop below the
    /// current stack count once an ally dies.
    /// </summary>
    public bool CanApplyBuff(BuffManager.BuffType type)
    {
        return CurrentBuffs[(int)type] < GetBuffMaxStackCount(type);
    }

    /// <summary>
    /// Starts at 1 and adds each living ally's extra stacks for this type. For example, two living
    /// allies granting 1 and 0 extra stacks give a cap of 2.
    /// </summary>
    public int GetBuffMaxStackCount(BuffManager.BuffType type)
    {
        int maxStacks = 1;
        foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(monster))
        {
            if (!ally.IsDead())
            {
                maxStacks += ally.SkillManager.GetAdditionalBuffStackCount(type);
            }
        }
        return maxStacks;
    }

    public bool CanApplyDebuff(BuffManager.DebuffType type)
    {
        return CurrentDebuffs[(int)type] < GetDebuffMaxStackCount(type);
    }

    /// <summary>
    /// Mirrors GetBuffMaxStackCount, but the extra stacks come from living opposing monsters.
    /// </summary>
    public int GetDebuffMaxStackCount(BuffManager.DebuffType type)
    {
        int maxStacks = 1;
        foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!enemy.IsDead())
            {
                maxStacks += enemy.SkillManager.GetAdditionalDebuffStackCount(type);
            }
        }
        return maxStacks;
    }

    /// <summary>
    /// Unlike AddBuff, OnDebuffAdded is raised only when a stack is actually added.
    /// </summary>
    public void AddDebuff(BuffManager.DebuffType type)
    {
        if (monster.IsDead() || !CanApplyDebuff(type))
        {
            return;
        }
        CurrentDebuffs[(int)type]++;
        monster.CalculateCurrentStats();
        // Spawns a floating text with the debuff's localized name and color, offset 16 units up
        // and 50 toward the camera on z, facing opposite to the monster's direction.
        UnityEngine.GameObject numberObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(Prefabs.Instance.DamageNormal);
        DamageNumber damageNumber = numberObject.GetComponent<DamageNumber>();
        damageNumber.InitText(BuffManager.GetDebuffName(type), -monster.Direction, BuffManager.GetDebuffColor(type), false, DamageNumber.IndicatorType.Neutral);
        numberObject.transform.position = monster.transform.position + new UnityEngine.Vector3(0f, 16f, -50f);
        // Applying Chill drains 20% of max mana right away, scaled by the monster's debuff
        // multiplier. For example, 50 max mana with a multiplier of 1 loses 10.
        if (type == BuffManager.DebuffType.Chill)
        {
            monster.ModifyMana(-UnityEngine.Mathf.RoundToInt(0.2f * monster.MaxMana * monster.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff)), true, true);
        }
        if (OnDebuffAdded != null)
        {
            OnDebuffAdded(type);
        }
    }

    /// <summary>
    /// Clamps at zero instead of checking first, so OnBuffRemoved is raised even when the buff had
    /// no stacks.
    /// </summary>
    public void RemoveBuff(BuffManager.BuffType type)
    {
        CurrentBuffs[(int)type] = UnityEngine.Mathf.Max(0, CurrentBuffs[(int)type] - 1);
        monster.CalculateCurrentStats();
        if (OnBuffRemoved != null)
        {
            OnBuffRemoved(type);
        }
    }

    /// <summary>
    /// The early return keeps the count from going negative and means OnDebuffRemoved fires only
    /// when a stack was really removed.
    /// </summary>
    public void RemoveDebuff(BuffManager.DebuffType type)
    {
        if (!HasDebuff(type))
        {
            return;
        }
        CurrentDebuffs[(int)type]--;
        monster.CalculateCurrentStats();
        if (OnDebuffRemoved != null)
        {
            OnDebuffRemoved(type);
        }
    }

    /// <summary>
    /// Clears buffs, debuffs and special buffs together and raises only OnBuffsCleared, not the
    /// per-type removed delegates.
    /// </summary>
    public void RemoveAllBuffs()
    {
        for (int i = 0; i < BuffManager.BuffTypeCount; i++)
        {
            CurrentBuffs[i] = 0;
        }
        for (int i = 0; i < BuffManager.DebuffTypeCount; i++)
        {
            CurrentDebuffs[i] = 0;
        }
        SpecialBuffs.Clear();
        monster.CalculateCurrentStats();
        if (OnBuffsCleared != null)
        {
            OnBuffsCleared();
        }
    }

    public bool HasBuff(BuffManager.BuffType type)
    {
        return CurrentBuffs[(int)type] > 0;
    }

    /// <summary>
    /// Gives 0 with no stacks, and otherwise 1 plus 0.5 for each extra stack: 1 stack gives 1, 2
    /// give 1.5, 3 give 2.
    /// </summary>
    public float GetBuffStrength(BuffManager.BuffType type)
    {
        float strength = 0f;
        if (CurrentBuffs[(int)type] > 0)
        {
            strength += 1f + (GetBuffStacks(type) - 1) * 0.5f;
        }
        return strength;
    }

    /// <summary>
    /// Same stacking rule as GetBuffStrength, applied to debuff stacks.
    /// </summary>
    public float GetDebuffStrength(BuffManager.DebuffType type)
    {
        float strength = 0f;
        if (CurrentDebuffs[(int)type] > 0)
        {
            strength += 1f + (GetDebuffStacks(type) - 1) * 0.5f;
        }
        return strength;
    }

    public int GetBuffStacks(BuffManager.BuffType type)
    {
        return CurrentBuffs[(int)type];
    }

    public bool HasDebuff(BuffManager.DebuffType type)
    {
        return CurrentDebuffs[(int)type] > 0;
    }

    public int GetDebuffStacks(BuffManager.DebuffType type)
    {
        return CurrentDebuffs[(int)type];
    }

    public int GetTotalDebuffCount()
    {
        int total = 0;
        for (int i = 0; i < BuffManager.DebuffTypeCount; i++)
        {
            total += CurrentDebuffs[i];
        }
        return total;
    }

    public int GetTotalBuffCount()
    {
        int total = 0;
        for (int i = 0; i < BuffManager.BuffTypeCount; i++)
        {
            total += CurrentBuffs[i];
        }
        return total;
    }

    public bool HasAnyBuffs()
    {
        for (int i = 0; i < BuffManager.BuffTypeCount; i++)
        {
            if (HasBuff((BuffManager.BuffType)i))
            {
                return true;
            }
        }
        return false;
    }

    public bool HasAnyDebuffs()
    {
        for (int i = 0; i < BuffManager.DebuffTypeCount; i++)
        {
            if (HasDebuff((BuffManager.DebuffType)i))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Might and Sorcery each add 20% per unit of strength. For example, 2 Might stacks give
    /// strength 1.5 and a multiplier of 1.3. Weakness cuts 25% no matter how many stacks, scaled by
    /// the debuff multiplier, so 1.3 becomes 0.975 at a multiplier of 1.
    /// </summary>
    public float GetAttackDamageMultiplier(EDamageType damageType)
    {
        float multiplier = 1f;
        if (damageType == EDamageType.Physical)
        {
            multiplier *= 1f + 0.2f * GetBuffStrength(BuffManager.BuffType.Might);
        }
        else if (damageType == EDamageType.Magical)
        {
            multiplier *= 1f + 0.2f * GetBuffStrength(BuffManager.BuffType.Sorcery);
        }
        if (HasDebuff(BuffManager.DebuffType.Weakness))
        {
            multiplier *= 1f - 0.25f * monster.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff);
        }
        return multiplier;
    }

    /// <summary>
    /// Each unit of Barrier strength removes 20%: 1 stack gives 0.8 and 2 stacks give 0.7.
    /// </summary>
    public float GetDamageReductionMultiplier()
    {
        return 1f - 0.2f * GetBuffStrength(BuffManager.BuffType.Barrier);
    }

    /// <summary>
    /// A 25% dodge chance whatever the stack count, checked only for the damage type that the
    /// matching buff covers.
    /// </summary>
    public bool TryDodging(EDamageType damageType)
    {
        if (damageType == EDamageType.Physical && HasBuff(BuffManager.BuffType.Agility))
        {
            return UnityEngine.Random.value < 0.25f;
        }
        if (damageType == EDamageType.Magical && HasBuff(BuffManager.BuffType.SpellShield))
        {
            return UnityEngine.Random.value < 0.25f;
        }
        return false;
    }

    /// <summary>
    /// Channel gives a flat 0.8 whatever its stack count.
    /// </summary>
    public float GetManaMultiplier()
    {
        if (HasBuff(BuffManager.BuffType.Channel))
        {
            return 0.8f;
        }
        return 1f;
    }

    /// <summary>
    /// Reads the monster's current stats, adjusts them, writes them back, and only then lets each
    /// special buff apply its own changes on top.
    /// </summary>
    public void CalculateCurrentStats()
    {
        MonsterStats stats = monster.CurrentStats;
        // Glory ignores its stack count: a flat +0.1 crit chance, plus 0.2 crit damage and any
        // skill bonus.
        if (HasBuff(BuffManager.BuffType.Glory))
        {
            stats.critChance += 0.1f;
            stats.critDamage += 0.2f + monster.SkillManager.GetBuffBonus(BuffManager.BuffType.Glory);
        }
        if (HasDebuff(BuffManager.DebuffType.Chill))
        {
            stats.manaRegenerationMulti *= 1f - 0.2f * monster.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff);
        }
        // Applied unconditionally, since strength is 0 without ArmorBreak. 1 stack multiplies
        // defense by 0.6 and 2 stacks (strength 1.5) by 0.4.
        stats.defenseMulti *= 1f - 0.4f * GetDebuffStrength(BuffManager.DebuffType.ArmorBreak);
        monster.CurrentStats = stats;
        foreach (SpecialBuff specialBuff in SpecialBuffs)
        {
            specialBuff.CalculateCurrentStats(monster);
        }
    }

    /// <summary>
    /// Each Sidekick stack appends one follow-up hit to the action's damage queue, timed after the
    /// hit that is currently last. Special buffs are then given the action, from the end of the
    /// list so an entry can remove itself without shifting the ones not yet visited.
    /// </summary>
    public void OnActionDamageStarted(ActionDamage action, bool isPreview)
    {
        for (int i = 0; i < GetBuffStacks(BuffManager.BuffType.Sidekick); i++)
        {
            Monster target = null;
            if (action.Action.Target is Monster)
            {
                target = (Monster)action.Action.Target;
            }
            else
            {
                // For a group target, the follow-up goes to the monster with the highest current
                // health; on a tie the earliest one in the list wins, because the comparison is
                // strict.
                MonsterList monsterList = (MonsterList)action.Action.Target;
                foreach (Monster candidate in monsterList.Monsters)
                {
                    if (target == null || candidate.CurrentHealth > target.CurrentHealth)
                    {
                        target = candidate;
                    }
                }
            }
            // The first follow-up deals 50% of the attack stat 0.4 s after the last hit, and later
            // ones deal 25% each at 0.25 s steps. For example, 2 stacks after a hit at 1.0 s add
            // hits at 1.4 s and 1.65 s.
            float delay = i == 0 ? 0.4f : 0.25f;
            action.AddDamageToQueue(target, (i == 0 ? 0.5f : 0.25f) * action.GetAttackStatValue(), action.DamageQueue[action.DamageQueue.Count - 1].hitTime + delay, null, false);
            // The action's duration grows only when its object belongs to a named scene, so the
            // extra hits still fit in the action's timeline.
            if (action.gameObject.scene.name != null)
            {
                action.Action.Duration += delay;
            }
            if (!isPreview)
            {
                // The visual effect is scheduled 0.3 s before the new hit and is skipped for
                // previews, so previewing changes only the queue.
                Timer.StartTimer(gameObject, action.DamageQueue[action.DamageQueue.Count - 1].hitTime - 0.3f, new Timer.TimeoutFunctionMonster(SidekickProcEffect), target);
            }
        }
        for (int i = SpecialBuffs.Count - 1; i >= 0; i--)
        {
            SpecialBuffs[i].OnActionDamageStarted(action, isPreview);
        }
    }

    public void SidekickProcEffect(Monster target)
    {
        AnimElement.PlayAnimElement(Prefabs.Instance.SidekickProcEffect, target.transform.position, target.Direction == 1, false);
    }

    /// <summary>
    /// A shocked target queues an extra hit on itself worth 50% of the attacker's attack stat,
    /// scaled by its debuff multiplier, 0.4 s after the attack's last hit.
    /// </summary>
    public void OnTargetedByActionDamage(ActionDamage action)
    {
        if (HasDebuff(BuffManager.DebuffType.Shock))
        {
            action.AddDamageToQueue(monster, 0.5f * action.GetAttackStatValue() * monster.SkillManager.GetDamageMultiplier(EElement.Debuff, EElement.Debuff), action.DamageQueue[action.DamageQueue.Count - 1].hitTime + 0.4f, null, false);
            if (action.Action.gameObject.scene.name != null)
            {
                // The shock effect is timed 0.4 s before the added hit, which is the time of the
                // hit that was last before it.
                Timer.StartTimer(monster.gameObject, action.DamageQueue[action.DamageQueue.Count - 1].hitTime - 0.4f, new Timer.TimeoutFunctionMonster(TriggerShockEffect), action.Action.Caster);
                action.Action.Duration += 0.4f;
            }
        }
    }

    /// <summary>
    /// Plays the effect on the shocked monster, then lets every ally of the attacker react through
    /// its skills.
    /// </summary>
    protected void TriggerShockEffect(Monster attacker)
    {
        AnimElement.PlayAnimElement(Prefabs.Instance.ShockProcAnimElement, monster.transform.position + new UnityEngine.Vector3(0f, 0f, -3f), false, false);
        foreach (Monster ally in CombatController.Instance.GetAlliedMonsters(attacker))
        {
            ally.SkillManager.OnTriggerShockDamage(attacker, monster);
        }
    }

    /// <summary>
    /// Walks backwards because RemoveSpecialBuff removes entries from the list during the loop.
    /// </summary>
    public void EndCombatRound()
    {
        for (int i = SpecialBuffs.Count - 1; i >= 0; i--)
        {
            if (SpecialBuffs[i].EndsOnTurnEnd)
            {
                // Removes by type, which takes out the first entry of that type in the list.
                RemoveSpecialBuff(SpecialBuffs[i].BuffType, 0);
            }
        }
    }

    public void OnActionFinished(BaseAction action)
    {
        for (int i = SpecialBuffs.Count - 1; i >= 0; i--)
        {
            SpecialBuffs[i].OnActionFinished(action);
        }
    }

    /// <summary>
    /// While blinded, each attack has a 50% chance to miss, and each miss uses up one Blind stack.
    /// </summary>
    public bool TryHittingEnemy()
    {
        SpecialBuff blindBuff = GetSpecialBuff(BuffManager.ESpecialBuff.Blind);
        if (blindBuff != null)
        {
            bool hits = UnityEngine.Random.Range(0f, 1f) > 0.5f;
            if (!hits)
            {
                RemoveSpecialBuff(BuffManager.ESpecialBuff.Blind, 1);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Resets the per-upkeep counters, then queues one upkeep trigger for each Regeneration, Poison
    /// and Burn stack. The counters let each handler know whether it is the first firing of its
    /// kind this upkeep.
    /// </summary>
    public void TriggerUpkeepEffects()
    {
        poisonTriggerCounter = 0;
        regenTriggerCounter = 0;
        burnTriggerCounter = 0;
        congealTriggerCounter = 0;
        ChargeStackAtStartOfAttack = 0;
        for (int i = 0; i < GetBuffStacks(BuffManager.BuffType.Regeneration); i++)
        {
            monster.AddUpkeepTrigger(new UpkeepTrigger.UpkeepTriggerFunction(RegenerateMonster), -1);
        }
        for (int i = 0; i < GetDebuffStacks(BuffManager.DebuffType.Poison); i++)
        {
            monster.AddUpkeepTrigger(new UpkeepTrigger.UpkeepTriggerFunction(TriggerPoison), -1);
        }
        for (int i = 0; i < GetDebuffStacks(BuffManager.DebuffType.Burn); i++)
        {
            monster.AddUpkeepTrigger(new UpkeepTrigger.UpkeepTriggerFunction(TriggerBurn), -1);
        }
        // Congeal needs at least one living opponent with PassiveCongeal and a monster whose mana
        // is below max; it then queues one trigger per Chill stack.
        bool congealActive = false;
        foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!enemy.IsDead() && enemy.SkillManager.HasPassiveSkill(typeof(PassiveCongeal)))
            {
                congealActive = true;
            }
        }
        if (congealActive && monster.CurrentMana < monster.MaxMana)
        {
            for (int i = 0; i < GetDebuffStacks(BuffManager.DebuffType.Chill); i++)
            {
                monster.AddUpkeepTrigger(new UpkeepTrigger.UpkeepTriggerFunction(TriggerCongeal), 0);
            }
        }
        foreach (SpecialBuff specialBuff in SpecialBuffs)
        {
            specialBuff.TriggerUpkeepEffects(monster);
        }
    }

    public void OnHeal()
    {
        foreach (SpecialBuff specialBuff in SpecialBuffs)
        {
            specialBuff.OnHeal();
        }
    }

    /// <summary>
    /// The parameter shadows the field, so the heal uses the monster passed in by the upkeep
    /// trigger. The factor is 15% plus any skill bonus, times regenMultiplicator, and is halved
    /// after the first stack or on champions. For example, 200 max health and multipliers of 1 heal
    /// 30, then 15 for a second stack.
    /// </summary>
    public void RegenerateMonster(Monster monster)
    {
        float healFactor = (0.15f + monster.SkillManager.GetBuffBonus(BuffManager.BuffType.Regeneration)) * monster.CurrentStats.regenMultiplicator;
        if (regenTriggerCounter > 0 || monster.IsChampion)
        {
            healFactor *= 0.5f;
        }
        monster.Heal(monster, UnityEngine.Mathf.RoundToInt(monster.MaxHealth * healFactor * monster.CurrentStats.healMultiplicator), true, false, false);
        monster.UpkeepTriggerDelay = 0.5f;
        regenTriggerCounter++;
    }

    /// <summary>
    /// Plays the effect and schedules the damage 0.5 s later. That damage is computed in
    /// TriggerPoisonDamage, which uses the field rather than this parameter.
    /// </summary>
    public void TriggerPoison(Monster monster)
    {
        UnityEngine.GameObject effect = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(Prefabs.Instance.PoisonProcEffect);
        effect.transform.position = monster.transform.position + new UnityEngine.Vector3(0f, 0f, -3f);
        effect.AddComponent<ParticleAutoDestroyer>();
        monster.UpkeepTriggerDelay = 1f;
        Timer.StartTimer(monster.gameObject, 0.5f, new Timer.TimeoutFunction(TriggerPoisonDamage), false);
    }

    public void TriggerBurn(Monster monster)
    {
        AnimElement.PlayAnimElement(Prefabs.Instance.BurnProcEffect, monster.transform.position + new UnityEngine.Vector3(0f, 0f, -3f), false, false);
        monster.UpkeepTriggerDelay = 1f;
        Timer.StartTimer(monster.gameObject, 0.5f, new Timer.TimeoutFunction(TriggerBurnDamage), false);
    }

    public void TriggerCongeal(Monster monster)
    {
        AnimElement.PlayAnimElement(Prefabs.Instance.CongealProcEffect, monster.transform.position + new UnityEngine.Vector3(0f, 0f, -3f), false, false);
        monster.UpkeepTriggerDelay = 1f;
        Timer.StartTimer(monster.gameObject, 0.5f, new Timer.TimeoutFunction(TriggerCongealDamage), false);
    }

    /// <summary>
    /// Deals 10% of max health times poisonMultiplicator, halved after the first trigger this
    /// upkeep. For example, 300 max health deals 30, then 15.
    /// </summary>
    public void TriggerPoisonDamage()
    {
        float damage = monster.MaxHealth * 0.1f * monster.CurrentStats.poisonMultiplicator;
        if (poisonTriggerCounter > 0)
        {
            damage *= 0.5f;
        }
        monster.Hit(UnityEngine.Mathf.RoundToInt(damage), false, EElement.Earth, EElement.Debuff, 0.4f, true, true, false);
        if (!monster.BelongsToPlayer)
        {
            CombatController.Instance.CombatResult.DotDamageCount++;
        }
        foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(monster))
        {
            // The counter is raised only after this call, so opponents get a factor of 1 for the
            // first trigger and 0.5 for later ones, matching the damage actually dealt.
            enemy.SkillManager.OnTriggerPoisonDamage(monster, UnityEngine.Mathf.RoundToInt(damage), poisonTriggerCounter > 0 ? 0.5f : 1f);
        }
        monster.CheckDeath();
        poisonTriggerCounter++;
        // A longer delay after a death gives the death a moment before the next upkeep trigger.
        if (monster.IsDead())
        {
            monster.UpkeepTriggerDelay = 1f;
        }
    }

    /// <summary>
    /// The base damage is the higher of attack and magic, scaled by burnMultiplicator and halved
    /// after the first trigger.
    /// </summary>
    public void TriggerBurnDamage()
    {
        float damage = UnityEngine.Mathf.Max(monster.CurrentStats.attack, monster.CurrentStats.magic);
        damage *= monster.CurrentStats.burnMultiplicator;
        if (burnTriggerCounter > 0)
        {
            damage *= 0.5f;
        }
        if (monster.IsKeeperMonster)
        {
            damage *= 0.5f;
        }
        else
        {
            // Mathf.Lerp clamps its weight, so the scale rises from 1.2 at level 0 to 4.5 at level
            // 50 and above. For example, a non-champion with attack 40, magic 30, multiplier 1 at
            // level 25 takes 40 × 2.85 = 114.
            damage *= UnityEngine.Mathf.Lerp(1.2f, 4.5f, monster.Level / 50f);
            if (monster.IsChampion)
            {
                damage *= 2.5f;
            }
        }
        int roundedDamage = UnityEngine.Mathf.RoundToInt(damage);
        monster.Hit(roundedDamage, false, EElement.Fire, EElement.Debuff, 0.4f, true, true, false);
        if (!monster.BelongsToPlayer)
        {
            CombatController.Instance.CombatResult.DotDamageCount++;
        }
        foreach (Monster enemy in CombatController.Instance.GetOppositeMonsters(monster))
        {
            if (!enemy.IsDead())
            {
                enemy.SkillManager.OnTriggerBurnDamage(monster, roundedDamage, burnTriggerCounter > 0 ? 0.5f : 1f);
            }
        }
        burnTriggerCounter++;
        monster.CheckDeath();
        if (monster.IsDead())
        {
            monster.UpkeepTriggerDelay = 1f;
        }
    }

    /// <summary>
    /// The damage grows as mana falls: twice max mana minus current mana. For example, 100 max and
    /// 60 current give 140, and at level 20 the scale is Lerp(1.5, 8, 0.5) = 4.75, giving 665.
    /// </summary>
    public void TriggerCongealDamage()
    {
        float damage = monster.MaxMana * 2 - monster.CurrentMana;
        if (congealTriggerCounter > 0)
        {
            damage *= 0.5f;
        }
        if (monster.IsKeeperMonster)
        {
            damage *= 0.5f;
        }
        else
        {
            damage *= UnityEngine.Mathf.Lerp(1.5f, 8f, monster.Level / 40f);
        }
        int roundedDamage = UnityEngine.Mathf.RoundToInt(damage);
        monster.Hit(roundedDamage, false, EElement.Water, EElement.Debuff, 0.4f, true, true, false);
        if (!monster.BelongsToPlayer)
        {
            CombatController.Instance.CombatResult.DotDamageCount++;
        }
        congealTriggerCounter++;
        monster.CheckDeath();
        if (monster.IsDead())
        {
            monster.UpkeepTriggerDelay = 1f;
        }
    }

    /// <summary>
    /// Tints the floating text that AddDebuff spawns; unlisted values fall back to gray.
    /// </summary>
    public static UnityEngine.Color GetDebuffColor(BuffManager.DebuffType type)
    {
        switch (type)
        {
            case BuffManager.DebuffType.Shock:
                return new UnityEngine.Color(0.5f, 0.45f, 0.05f);
            case BuffManager.DebuffType.Burn:
                return new UnityEngine.Color(0.45f, 0.12f, 0.05f);
            case BuffManager.DebuffType.Poison:
                return new UnityEngine.Color(0.2f, 0.4f, 0.05f);
            case BuffManager.DebuffType.Chill:
                return new UnityEngine.Color(0.25f, 0.45f, 0.5f);
            case BuffManager.DebuffType.Weakness:
                return new UnityEngine.Color(0.2f, 0.1f, 0.5f);
            case BuffManager.DebuffType.ArmorBreak:
                return new UnityEngine.Color(0.4f, 0.35f, 0.35f);
            default:
                return UnityEngine.Color.gray;
        }
    }

    public static string GetDebuffName(BuffManager.DebuffType type)
    {
        switch (type)
        {
            case BuffManager.DebuffType.Shock:
                return Utils.LOCA("Shock", ELoca.Buffs);
            case BuffManager.DebuffType.Burn:
                return Utils.LOCA("Burn", ELoca.Buffs);
            case BuffManager.DebuffType.Poison:
                return Utils.LOCA("Poison", ELoca.Buffs);
            case BuffManager.DebuffType.Chill:
                return Utils.LOCA("Chill", ELoca.Buffs);
            case BuffManager.DebuffType.Weakness:
                return Utils.LOCA("Weakness", ELoca.Buffs);
            case BuffManager.DebuffType.ArmorBreak:
                return Utils.LOCA("Armor Break", ELoca.Buffs);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The percentages are passed in as literals rather than taken from the formulas above, so
    /// changing a coefficient there needs the same change here.
    /// </summary>
    public static string GetDebuffDescription(BuffManager.DebuffType type)
    {
        switch (type)
        {
            case BuffManager.DebuffType.Shock:
                return Utils.Format(Utils.LOCA("When attacking a shocked monster, deal an additional {0%} damage hit", ELoca.BuffDescription), new float[] { 0.5f });
            case BuffManager.DebuffType.Poison:
                return Utils.Format(Utils.LOCA("Monster loses {0%} of its maximum health at the start of each turn", ELoca.BuffDescription), new float[] { 0.1f });
            case BuffManager.DebuffType.Weakness:
                return Utils.Format(Utils.LOCA("Monster Deals {0%} less damage", ELoca.BuffDescription), new float[] { 0.25f });
            case BuffManager.DebuffType.Chill:
                return Utils.Format(Utils.LOCA("Monster loses {0%} mana when applied. Mana regeneration reduced by {1%}", ELoca.BuffDescription), new float[] { 0.2f, 0.2f });
            case BuffManager.DebuffType.Burn:
                return Utils.LOCA("Monster receives damage based on own attack or magic value (whichever is higher) at the start of each turn", ELoca.BuffDescription);
            case BuffManager.DebuffType.ArmorBreak:
                return Utils.Format(Utils.LOCA("Reduces defense by {0%}", ELoca.BuffDescription), new float[] { 0.4f });
            default:
                return string.Empty;
        }
    }

    public static string GetBuffIcon(BuffManager.BuffType type)
    {
        switch (type)
        {
            case BuffManager.BuffType.Might:
                return "buff_might";
            case BuffManager.BuffType.Sorcery:
                return "buff_sorcery";
            case BuffManager.BuffType.Glory:
                return "buff_glory";
            case BuffManager.BuffType.Sidekick:
                return "buff_sidekick";
            case BuffManager.BuffType.Regeneration:
                return "buff_regeneration";
            case BuffManager.BuffType.Channel:
                return "buff_channel";
            case BuffManager.BuffType.Agility:
                return "buff_agility";
            case BuffManager.BuffType.SpellShield:
                return "buff_spellshield";
            case BuffManager.BuffType.Barrier:
                return "buff_barrier";
            default:
                return "buff_might";
        }
    }

    public static string GetDebuffIcon(BuffManager.DebuffType type)
    {
        switch (type)
        {
            case BuffManager.DebuffType.Burn:
                return "debuff_burn";
            case BuffManager.DebuffType.Chill:
                return "debuff_chill";
            case BuffManager.DebuffType.Shock:
                return "debuff_shock";
            case BuffManager.DebuffType.Weakness:
                return "debuff_weakness";
            case BuffManager.DebuffType.Poison:
                return "debuff_poison";
            case BuffManager.DebuffType.ArmorBreak:
                return "debuff_armorBreak";
            default:
                return "debuff_weakness";
        }
    }

    public static string GetBuffName(BuffManager.BuffType type)
    {
        switch (type)
        {
            case BuffManager.BuffType.Might:
                return Utils.LOCA("Might", ELoca.Buffs);
            case BuffManager.BuffType.Sorcery:
                return Utils.LOCA("Sorcery", ELoca.Buffs);
            case BuffManager.BuffType.Glory:
                return Utils.LOCA("Glory", ELoca.Buffs);
            case BuffManager.BuffType.Sidekick:
                return Utils.LOCA("Sidekick", ELoca.Buffs);
            case BuffManager.BuffType.Regeneration:
                return Utils.LOCA("Regeneration", ELoca.Buffs);
            case BuffManager.BuffType.Channel:
                return Utils.LOCA("Channel", ELoca.Buffs);
            case BuffManager.BuffType.Agility:
                return Utils.LOCA("Agility", ELoca.Buffs);
            case BuffManager.BuffType.SpellShield:
                return Utils.LOCA("Spellshield", ELoca.Buffs);
            case BuffManager.BuffType.Barrier:
                return Utils.LOCA("Barrier", ELoca.Buffs);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Shown values are written out separately from the formulas in GetAttackDamageMultiplier,
    /// TryDodging, GetManaMultiplier and the regeneration code, so both places must change
    /// together.
    /// </summary>
    public static string GetBuffDescription(BuffManager.BuffType type)
    {
        switch (type)
        {
            case BuffManager.BuffType.Might:
                return Utils.Format(Utils.LOCA("Physical skills deal {0%} more damage", ELoca.BuffDescription), new float[] { 0.2f });
            case BuffManager.BuffType.Sorcery:
                return Utils.Format(Utils.LOCA("Magical skills deal {0%} more damage", ELoca.BuffDescription), new float[] { 0.2f });
            case BuffManager.BuffType.Glory:
                return Utils.Format(Utils.LOCA("Increases critical chance by {0%} and critical damage by {1%}", ELoca.BuffDescription), new float[] { 0.1f, 0.2f });
            case BuffManager.BuffType.Sidekick:
                return Utils.Format(Utils.LOCA("Each attack triggers an additional {0%} damage hit.", ELoca.BuffDescription), new float[] { 0.5f });
            case BuffManager.BuffType.Regeneration:
                return Utils.Format(Utils.LOCA("Regenerates {0%} of maximum health at the start of the turn", ELoca.BuffDescription), new float[] { 0.15f });
            case BuffManager.BuffType.Channel:
                return Utils.Format(Utils.LOCA("Active skills require {0%} less mana", ELoca.BuffDescription), new float[] { 0.2f });
            case BuffManager.BuffType.Agility:
                return Utils.Format(Utils.LOCA("{0%} chance to dodge physical hits", ELoca.BuffDescription), new float[] { 0.25f });
            case BuffManager.BuffType.SpellShield:
                return Utils.Format(Utils.LOCA("{0%} chance to dodge magical hits", ELoca.BuffDescription), new float[] { 0.25f });
            case BuffManager.BuffType.Barrier:
                return Utils.Format(Utils.LOCA("Receive {0%} less damage", ELoca.BuffDescription), new float[] { 0.2f });
            default:
                return string.Empty;
        }
    }
}
