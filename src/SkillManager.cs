/*
 * Holds a monster's usable actions, the parent actions that learned upgrades replaced, and its
 * passives, and spends or refunds skill points as skill tree entries are learned or unlearned.
 * Most other methods pass a combat or stat event to each passive in Passives, adding up bonuses or
 * multiplying multipliers, and a few also visit allies' passives. SaveGame writes action IDs and
 * tree positions for learned passives. LoadGame rebuilds the lists from those, refunds a point for
 * each entry it cannot place, then unlearns entries that lack a prerequisite. Awake must run first
 * because it creates the lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillManager : MonoBehaviour {
	/// <summary>
	/// Usable actions; a learned upgrade takes its parent's index here.
	/// </summary>
	public List<BaseAction> Actions {get; protected set;}
	/// <summary>
	/// Actions that were replaced by a learned upgrade, kept so UnlearnSkill can restore them and
	/// SaveGame can store them.
	/// </summary>
	public List<BaseAction> ParentActions {get; protected set;}
	public List<PassiveSkill> Passives {get; protected set;}
    /// <summary>
    /// Applied first by CalculateBaseStats even though it is not in Passives.
    /// </summary>
    public PassiveSkill TooltipPassive { get; set; }
    [Header("Skills")]
	public List<GameObject> BaseSkills;
	public List<GameObject> AISkills;
	public List<GameObject> AdvancedAISkills;
    public List<GameObject> ChampionSkills;
    public GameObject LightSkill;
    public GameObject DarkSkill;
	public int AdvancedAILevelReq = 10;
	public SkillTree[] SkillTrees {get; protected set;}
	public int SkillPoints {get; set;}
    /// <summary>
    /// When this matches the attacked target, GetRedirectAttackChance gives this monster a chance
    /// of 1.
    /// </summary>
    public Monster RedirectNextAttackToTarget { get; set; }
   
    public bool UsedSkillPotion { get; set; }
    private Monster monster;
	/// <summary>
	/// Scratch map from passive ID to how many same-ID entries SaveGame has passed so far in the
	/// current tree.
	/// </summary>
	private Dictionary<int, int> passiveOccurances = new Dictionary<int, int>();
	
    /// <summary>
    /// Creates the lists, caches the Monster, starts with 12 skill points, collects every SkillTree
    /// component and sorts BaseSkills into Passives or Actions, skipping null slots. Any BaseSkill
    /// that is not a PassiveSkill is cast to BaseAction.
    /// </summary>
    void Awake() {
		Passives = new List<PassiveSkill>();
		Actions = new List<BaseAction>();
		ParentActions = new List<BaseAction>();
		monster = GetComponent<Monster>();
        

		SkillPoints = 12;
		SkillTrees = gameObject.GetComponents<SkillTree>();

		foreach(GameObject skillGO in BaseSkills) {
			if(skillGO == null) {
				continue;
			}
			BaseSkill skill = skillGO.GetComponent<BaseSkill>();
			if(skill is PassiveSkill) {
				Passives.Add((PassiveSkill)skill);
			} else {
				Actions.Add((BaseAction)skill);
			}
		}
	}

	/// <summary>
	/// Refunds one point for each learned entry in every tier of every tree and empties both action
	/// lists, base actions included. Passives from BaseSkills and the current shift passive are
	/// kept.
	/// </summary>
	public void ResetSkills() {
		foreach(SkillTree skillTree in SkillTrees) {
			for(int n=0;n<SkillTree.TierCount;n++) {
				foreach(SkillTreeEntry entry in skillTree.GetSkillsByTier(n)) {
					if(entry.Learned) {
						entry.Learned = false;
						SkillPoints++;
                    }
				}
			}
		}
		Actions.Clear();
        ParentActions.Clear();
        // Walks backward so RemoveAt does not skip the element that shifts into index n.
        for (int n = Passives.Count - 1; n >= 0; n--)
        {
            if (Passives[n] != null && !BaseSkills.Contains(Passives[n].gameObject))
            {
                // Keeps the Light or Dark passive that matches the current shift.
                if(GetShiftPassive() != Passives[n])
                {
                    Passives.RemoveAt(n);
                }
            }
        }        
    }

    /// <summary>
    /// Returns the PassiveSkill on DarkSkill or LightSkill that matches monster.Shift, or null when
    /// the shift is neither or the matching object is unset.
    /// </summary>
    public PassiveSkill GetShiftPassive()
    {
        if (monster.Shift == EShift.Dark && DarkSkill != null)
        {
            return DarkSkill.GetComponent<PassiveSkill>();
        } else if (monster.Shift == EShift.Light && LightSkill != null)
        {
            return LightSkill.GetComponent<PassiveSkill>();
        }
        return null;
    }

    /// <summary>
    /// Removes both shift passives before adding the current one, so a change of shift never leaves
    /// both in Passives. It then revalidates equipment because the passive set has changed.
    /// </summary>
    public void UpdateShiftPassive()
    {
        if (LightSkill != null)
        {
            Passives.Remove(LightSkill.GetComponent<PassiveSkill>());
        }
        if (DarkSkill != null)
        {
            Passives.Remove(DarkSkill.GetComponent<PassiveSkill>());
        }

        PassiveSkill shiftPassive = GetShiftPassive();
        if(shiftPassive != null)
        {
            Passives.Add(shiftPassive);
        }

        monster.Equipment.ValidateEquipment();
    }
	
	/// <summary>
	/// Always adds AISkills, and adds AdvancedAISkills only from AdvancedAILevelReq on; with the
	/// default of 10, a level-9 monster gets only AISkills. No points are spent and no tree entry
	/// is marked.
	/// </summary>
	public void LearnAISkills() {
		foreach(GameObject skillGO in AISkills) {
			LearnSkill(skillGO);
		}

		if(monster.Level >= AdvancedAILevelReq) {
			foreach(GameObject skillGO in AdvancedAISkills) {
				LearnSkill(skillGO);
			}
		}
	}

	/// <summary>
	/// Appends the skill without spending points, marking a tree entry or checking for duplicates.
	/// </summary>
	public void LearnSkill(GameObject skillGO) {
		BaseSkill skill = skillGO.GetComponent<BaseSkill>();
		if(skill is PassiveSkill) {
			Passives.Add((PassiveSkill)skill);
		} else {
			Actions.Add((BaseAction)skill);
		}
	}

    /// <summary>
    /// Returns the first PassiveChampion found on the ChampionSkills objects, or null.
    /// </summary>
    public PassiveChampion GetChampionPassive()
    {
        foreach (GameObject skillGo in ChampionSkills)
        {
            PassiveChampion passiveChampion = skillGo.GetComponent<PassiveChampion>();
            if(passiveChampion != null)
            {
                return passiveChampion;
            }
        }
        return null;
    }

    public void LearnChampionSkills()
    {
        foreach(GameObject skillGO in ChampionSkills)
        {
            BaseSkill skill = skillGO.GetComponent<BaseSkill>();
            if (skill is PassiveSkill)
            {
                Passives.Add((PassiveSkill)skill);
            }
            else
            {
                Actions.Add((BaseAction)skill);
            }
        }
    }

	/// <summary>
	/// Marks base skills in each tree's first available tier as learned when learnBaseActions is
	/// true. It does not touch points or the lists, which Awake has already filled.
	/// </summary>
	public void InitSkills(bool learnBaseActions) {
		foreach(SkillTree skillTree in SkillTrees) {
			List<SkillTreeEntry> entries = skillTree.GetFirstAvailableTier();
			foreach(SkillTreeEntry entry in entries) {
				if(BaseSkills.Contains(entry.Skill.gameObject) && learnBaseActions) {
					entry.Learned = true;
				}
			}
		}
	}

	/// <summary>
	/// Climbs the upgrade chain recursively: it takes the first upgrade, in tree and tier order,
	/// whose parent is action, whose tier the level allows and whose mana cost fits the AI's
	/// available mana. If none qualifies it returns action. Tier n needs (n-1)*10 &lt;= Level, and
	/// tiers above 0 also need Level &gt; 3. At level 5, tiers 0 and 1 pass and tier 2 (10 &lt;= 5)
	/// fails. Learned flags are not checked.
	/// </summary>
	public BaseAction GetHighestUsableSkill(BaseAction action) {
        foreach(SkillTree skillTree in SkillTrees) {
			for(int n=0;n<SkillTree.TierCount;n++) {
				if((n-1)*10 <= monster.Level) {
					if(n == 0 || monster.Level > 3) {
						foreach(SkillTreeEntry entry in skillTree.GetSkillsByTier(n)) {
							BaseAction otherAction = entry.Skill as BaseAction;
							if(otherAction != null) {
								float availableMana = monster.AI.GetAvailableMana();
								if(otherAction.ParentAction == action && otherAction.GetManaCost(monster) <= availableMana) {
									return GetHighestUsableSkill(otherAction);
								}
							}
						}
					}
				}
			}
		}
		return action;
	}

	/// <summary>
	/// Like GetHighestUsableSkill, but only learned entries count and there is no level or mana
	/// gate.
	/// </summary>
	public BaseAction GetHighestAvailableSkill(BaseAction action) {
		foreach(SkillTree skillTree in SkillTrees) {
			for(int n=0;n<SkillTree.TierCount;n++) {
				foreach(SkillTreeEntry entry in skillTree.GetSkillsByTier(n)) {
					if(!entry.Learned) {
						continue;
					}
					BaseAction otherAction = entry.Skill as BaseAction;
					if(otherAction != null) {
						if(otherAction.ParentAction == action) {
							return GetHighestAvailableSkill(otherAction);
						}
					}
				}
			}
		}
		return action;
	}

	void Update() {

	}

	/// <summary>
	/// Spends a point and marks the entry learned. A passive joins Passives. An upgrade whose
	/// parent is in Actions replaces it in place, and the parent moves to ParentActions; any other
	/// action is appended. Example: Actions [A,B,C] plus B2 with parent B gives [A,B2,C] and
	/// ParentActions [B]. Stats are then recalculated.
	/// </summary>
	public void LearnSkill(SkillTreeEntry skill) {
		skill.Learned = true;
		SkillPoints--;

		if(skill.Skill is PassiveSkill) {
			Passives.Add((PassiveSkill)skill.Skill);
		} else if(Actions.Contains(((BaseAction)skill.Skill).ParentAction)) {
			// The index is read before the removal, so the upgrade goes back exactly where the
			// parent was.
			int index = Actions.IndexOf(((BaseAction)skill.Skill).ParentAction);
			ParentActions.Add(((BaseAction)skill.Skill).ParentAction);
			Actions.Remove(((BaseAction)skill.Skill).ParentAction);
			Actions.Insert(index, (BaseAction)skill.Skill);
		} else {
			Actions.Add((BaseAction)skill.Skill);
		}
		monster.CalculateCurrentStats();
	}

	/// <summary>
	/// Refunds a point and reverses LearnSkill. A skill that is itself in ParentActions, because a
	/// higher upgrade replaced it, is only dropped from there. Otherwise its stored parent is put
	/// back at the end of Actions, not at its old index, and the skill is removed. Stats are not
	/// recalculated here.
	/// </summary>
	public void UnlearnSkill(SkillTreeEntry skill) {
		skill.Learned = false;
		SkillPoints++;

		if(skill.Skill is PassiveSkill) {
			Passives.Remove((PassiveSkill)skill.Skill);
		} else if(ParentActions.Contains((BaseAction)skill.Skill)) {
			ParentActions.Remove((BaseAction)skill.Skill);
		} else {
			BaseAction parentAction = ((BaseAction)skill.Skill).ParentAction;
			if(ParentActions.Contains(parentAction)) {
				Actions.Add(parentAction);
				ParentActions.Remove(parentAction);
			}
			Actions.Remove((BaseAction)skill.Skill);
		}
	}

	/// <summary>
	/// Exact type match, so subclasses of type do not count.
	/// </summary>
	public bool HasPassiveSkill(System.Type type) {
		foreach(PassiveSkill passive in Passives) {
			if(passive.GetType() == type) {
				return true;
			}
		}
		return false;
	}

	public PassiveSkill GetPassiveSkill(System.Type type) {
		foreach(PassiveSkill passive in Passives) {
			if(passive.GetType() == type) {
				return passive;
			}
		}
		return null;
	}

    /// <summary>
    /// The first non-null replacement, in Passives order, wins.
    /// </summary>
    public GameObject GetDefaultAttackReplacement()
    {
        foreach (PassiveSkill skill in Passives)
        {
            GameObject replacement = skill.GetDefaultAttackReplacement();
            if(replacement != null)
            {
                return replacement;
            }
        }
        return null;
    }

	public void CalculateCurrentStats() {
		foreach(PassiveSkill passive in Passives) {
			passive.OnCalculateStats(monster);
		}
	}

	public void CalculateBaseStats() {
        if(TooltipPassive != null)
        {
            TooltipPassive.OnCalculateBaseStats(monster);
        }
		foreach(PassiveSkill passive in Passives) {
			passive.OnCalculateBaseStats(monster);
		}
	}

	public void CalculateTeamMonsterStats(Monster monster) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnCalculateTeamMonsterStats(monster);
		}
	}

	public void CalculateEnemyStats(Monster enemy) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnCalculateEnemyStats(enemy);
		}
	}

	public void CalculateCurrentStatsPostMultiplication() {
        foreach(PassiveSkill passive in Passives) {
			passive.OnCalculateStatsPostMultiplication(monster);
		}
	}

	public void OnActionStarted(BaseAction action) {
	}

	public void OnActionFinished(BaseAction action) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnActionFinished(monster, action);
		}
	}

	public float GetBuffBonus(BuffManager.BuffType buffType) {
		float value = 0f;
		foreach(PassiveSkill passive in Passives) {
			value += passive.GetBuffBonus(buffType);
		}
		return value;
	}

	public void OnActionBuffStarted(ActionBuff action) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnActionBuffStarted(action);
		}
	}

	public void OnAllyActionBuffStarted(ActionBuff action) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnAllyActionBuffStarted(monster, action);
		}
	}

	public void OnActionDamageStarted(ActionDamage action) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnActionDamageStarted(action);
		}
	}

	public void PostActionDamageStarted(ActionDamage action) {
		foreach(PassiveSkill passive in Passives) {
			passive.PostActionDamageStarted(action);
		}
	}

	/// <summary>
	/// Adds this monster's passive bonuses, then GetAllyCritChanceBonus from every passive of each
	/// monster that GetAlliedMonsters returns, without checking IsDead.
	/// </summary>
	public float GetCritChanceBonus(Monster target, ActionDamage action) {
		float critChanceValue = 0f;
		foreach(PassiveSkill passive in Passives) {
			critChanceValue += passive.GetCritChanceBonus(action);
		}
		foreach(Monster teamMonster in CombatController.Instance.GetAlliedMonsters(monster)) {
			foreach(PassiveSkill passive in teamMonster.SkillManager.Passives) {
				critChanceValue += passive.GetAllyCritChanceBonus(target, action);
			}
		}
		return critChanceValue;
	}

	/// <summary>
	/// The heal variant asks only this monster's passives.
	/// </summary>
	public float GetCritChanceBonus(Monster target, ActionHeal action) {
		float critChanceValue = 0f;
		foreach(PassiveSkill passive in Passives) {
			critChanceValue += passive.GetCritChanceBonus(action);
		}
		return critChanceValue;
	}

	/// <summary>
	/// Damage goes by reference through the passives in list order, so each one sees the changes
	/// made by earlier ones.
	/// </summary>
	public void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnActionDamageHit(action, target, ref damage, isCritical);
		}
	}

	/// <summary>
	/// After this monster's passives, each living ally runs its ally post-hit handlers.
	/// </summary>
	public void OnActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnActionDamagePostHit(action, target, damage, isCritical);
		}
		foreach(Monster teamMonster in CombatController.Instance.GetAlliedMonsters(monster)) {
			if(!teamMonster.IsDead()) {
				teamMonster.SkillManager.OnAllyActionDamagePostHit(action, target, damage, isCritical);
			}
		}
	}

	public void OnAllyActionDamagePostHit(ActionDamage action, Monster target, float damage, bool isCritical) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnAllyActionDamagePostHit(monster, action, target, damage, isCritical);
		}
	}

	public void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnAllyActionDamageHit(action, target, ref damage, isCritical);
		}
	}

	public void OnBeingHit(ActionDamage action, Monster attacker, ref float damage) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnBeingHit(action, monster, attacker, ref damage);
		}
	}

	public void AfterBeingAttacked(Monster attacker) {
        foreach (PassiveSkill passive in Passives) {
			passive.AfterBeingAttacked(monster, attacker);
		}
	}

	/// <summary>
	/// Starts at 1 and adds each increase; for example, 0.1 and 0.25 give 1.35.
	/// </summary>
	public float GetGoldMultiplicator() {
		float gold = 1f;
		foreach(PassiveSkill passive in Passives) {
			gold += passive.GetGoldIncrease();
		}
		return gold;
	}

    /// <summary>
    /// A matching RedirectNextAttackToTarget forces 1. Otherwise it returns the unclamped sum of
    /// the passives' chances.
    /// </summary>
    public float GetRedirectAttackChance(Monster target, Monster redirectTo, Monster attacker)
    {
        if(target == RedirectNextAttackToTarget && redirectTo == monster)
        {            
            return 1f;
        }

        float value = 0f;
        foreach (PassiveSkill passive in Passives)
        {
            value += passive.GetRedirectAttackChance(monster, redirectTo, target, attacker);
        }
        return value;
    }

    /// <summary>
    /// Stops at the first passive that prevents death, so later passives are not asked.
    /// </summary>
    public bool PreventDeath()
    {
        foreach (PassiveSkill passive in Passives)
        {
            if(passive.PreventDeath(monster))
            {
                return true;
            }
        }
        return false;
    }

    public void OnActionHealStarted(ActionHeal action) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnActionHealStarted(action);
		}
	}

	public void PostActionHealStarted(ActionHeal action) {
		foreach(PassiveSkill passive in Passives) {
			passive.PostActionHealStarted(action);
		}
	}

	public void OnHealTarget(Monster target, float healAmount, bool isCritical) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnHealTarget(monster, target, healAmount, isCritical);
		}
	}

	public void OnHeal(Monster monster) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnHeal(monster);
		}
	}

	public void OnManaRegenerated(int manaAmount) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnManaRegenerated(monster,manaAmount);
		}
	}

    public void OnAllyManaSpent(int manaAmount)
    {
        foreach (PassiveSkill passive in Passives)
        {
            passive.OnAllyManaSpent(monster, manaAmount);
        }
    }

	public void OnAllyHeal(Monster target, int healValue, bool isHealingLink) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnAllyHeal(monster, target, healValue, isHealingLink);
		}
	}

	public void OnReceiveShield(Monster source, int shieldAmount) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnReceiveShield(monster, source, shieldAmount);
		}
	}

	public void OnActionShieldStarted(ActionShield action) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnActionShieldStarted(action);
		}
	}

	public void OnApplyBuff(Monster target, BuffManager.BuffType buffType) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnApplyBuff(monster, target, buffType);
		}
	}

	public void OnReceiveBuff(BuffManager.BuffType buffType) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnReceiveBuff(monster, buffType);
		}
	}

    public void OnReceiveSpecialBuff(BuffManager.ESpecialBuff specialBuff, int stacks)
    {
        foreach (PassiveSkill passive in Passives)
        {
            passive.OnReceiveSpecialBuff(monster, specialBuff, stacks);
        }
    }

    /// <summary>
    /// Runs this manager's passives with the given applier, then the passives of each living ally
    /// of the applier.
    /// </summary>
    public void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnApplyDebuffToEnemy(applier, action, target, debuffType);
		}
		foreach(Monster teamMonster in CombatController.Instance.GetAlliedMonsters(applier)) {
			if(!teamMonster.IsDead()) {
				foreach(PassiveSkill passive in teamMonster.SkillManager.Passives) {
                    passive.OnAllyApplyDebuffToEnemy(applier, action, target, debuffType);
                }
			}
		}
	}

	public void OnCombatStart() {
		foreach(PassiveSkill passive in Passives) {
			passive.OnCombatStart(monster);
		}
	}

	public void OnMonsterUpkeep() {
		foreach(PassiveSkill passive in Passives) {
			passive.OnMonsterUpkeep(monster);
		}
	}

	public void OnTriggerBurnDamage(Monster enemy, int damage, float intensity) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnTriggerBurnDamage(monster, enemy, damage, intensity);
		}
	}

	public void OnTriggerPoisonDamage(Monster enemy, int damage, float intensity) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnTriggerPoisonDamage(monster, enemy, damage, intensity);
		}
	}

	public void OnTriggerShockDamage(Monster attacker, Monster target) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnTriggerShockDamage(attacker, target);
		}
	}

	public void OnEnemyDeath(Monster enemy) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnEnemyDeath(monster, enemy);
		}
	}
	
	public int GetAdditionalDebuffStackCount(BuffManager.DebuffType type) {
		int value = 0;
		foreach(PassiveSkill passive in Passives) {
			value += passive.GetAdditionalDebuffStackCountIncrease(monster, type);
		}
		return value;
	}

	public int GetAdditionalBuffStackCount(BuffManager.BuffType type) {
		int value = 0;
		foreach(PassiveSkill passive in Passives) {
			value += passive.GetAdditionalBuffStackCountIncrease(monster, type);
		}
		return value;
	}

	/// <summary>
	/// Starts at 1, adds each passive's elemental modifier and floors the result at 0.25. For
	/// example, -0.5 and -0.5 give 0, which is raised to 0.25.
	/// </summary>
	public float GetDamageMultiplier(EElement element, EElement type) {
		float value = 1f;
		foreach(PassiveSkill passive in Passives) {
			value += passive.GetElementalModifier(monster, element, type);
		}
        
		return Mathf.Max(value,0.25f);
	}

	public float GetManaModifier(BaseAction action) {
		float value = 0f;
		foreach(PassiveSkill passive in Passives) {
			value += passive.GetManaModifier(action);
		}
		return value;
	}

	/// <summary>
	/// Multiplies this monster's own multipliers. During combat it also multiplies in the aura
	/// passives of other allies; for example, 1.1 from its own passive and 1.2 from an ally aura
	/// give 1.32.
	/// </summary>
	public float GetEquipmentStatMultiplier(EStat stat) {
		float value = 1f;
		foreach(PassiveSkill passive in Passives) {
			value = value * passive.GetEquipmentStatMultiplier(stat);
		}
		if(GameStateManager.Instance.IsCombat()) {
			foreach(Monster allyMonster in CombatController.Instance.GetAlliedMonsters(monster)) {
				if(monster != allyMonster) {
					foreach(PassiveSkill passive in allyMonster.SkillManager.Passives) {
						if(passive.IsAura) {
							value = value * passive.GetEquipmentStatMultiplier(stat);
						}
					}
				}
			}
		}
		return value;
	}

	public float GetPotionMultiplier() {
		float value = 1f;
		foreach(PassiveSkill passive in Passives) {
			value = value * passive.GetPotionMultiplier();
		}
		return value;
	}

	/// <summary>
	/// Decides on the first passive that is a PassiveElementModifier or a PassiveElementalShift and
	/// returns that answer at once, so later passives are ignored.
	/// </summary>
	public bool HasWeakness(EElement element, EElement attackType) {
		foreach(PassiveSkill passive in Passives) {
			PassiveElementModifier elementModifier = passive as PassiveElementModifier;
			if(elementModifier != null) {
				return (elementModifier.Element == element || elementModifier.Element == attackType) && elementModifier.Modifier > 0f;
            }
            PassiveElementalShift elementalShift = passive as PassiveElementalShift;
            if (elementalShift != null)
            {
                return passive.GetElementalModifier(monster, element, attackType) > 0f;
            }
        }
		return false;
	}

	public float GetEnemyBleedMultiplier() {
		float value = 1f;
		foreach(PassiveSkill passive in Passives) {
			value = value * passive.GetEnemyBleedMultiplier();
		}
		return value;
	}

	public void OnEnemyBleed(Monster enemy, int damage) {
		foreach(PassiveSkill passive in Passives) {
			passive.OnEnemyBleed(monster, enemy, damage);
		}
	}

	/// <summary>
	/// Writes points, the potion flag, every ID in Actions and ParentActions, and one entry for
	/// each learned passive tree entry. A passive is identified by tree index and occurrence, which
	/// counts earlier same-ID entries in that tree in tier order. OccurenceNr -1 marks this format.
	/// Example: passive X sits in tiers 0 and 2 of tree 0 and only the second is learned, which
	/// gives SkillTreeNr 0 and SkillTreeOccurence 1.
	/// </summary>
	public void SaveGame(MonsterSaveGameData saveGameData) {
		saveGameData.SkillPoints = SkillPoints;
		saveGameData.UsedSkillPotion = UsedSkillPotion;
		foreach(BaseAction action in Actions) {
			saveGameData.Actions.Add(action.ID);
		}
		foreach(BaseAction action in ParentActions) {
			saveGameData.ParentActions.Add(action.ID);
		}
		for(int n=0;n<SkillTrees.Length;n++) {
			SkillTree skillTree = SkillTrees[n];
			// Occurrence counts are per tree, so they restart for each tree.
			passiveOccurances.Clear();
			for(int i=0;i<SkillTree.TierCount;i++) {
				foreach(SkillTreeEntry entry in skillTree.GetSkillsByTier(i)) {
					if(entry.Skill is PassiveSkill) {
						int occurences = passiveOccurances.ContainsKey(entry.Skill.ID) ? passiveOccurances[entry.Skill.ID] : 0;
						if(entry.Learned) {
                            PassiveSkillEntry savePassiveEntry;
							savePassiveEntry.OccurenceNr = -1;
							savePassiveEntry.SkillId = entry.Skill.ID;
							savePassiveEntry.SkillTreeNr = n;
							savePassiveEntry.SkillTreeOccurence = occurences;
							saveGameData.PassivesEntries.Add(savePassiveEntry);
						}
						// The count rises whether or not the entry is learned, so it matches the
						// entry's position among all same-ID entries.
						if(occurences == 0) {
							passiveOccurances.Add(entry.Skill.ID, 1);
						} else {
							passiveOccurances[entry.Skill.ID] = passiveOccurances[entry.Skill.ID] + 1;
						}
					}
				}
			}
		}
    }

    /// <summary>
    /// Clears the lists and re-adds the base passives. The allowance is Level, minus 1 unless
    /// UsedSkillPotion is set, plus 1 for each non-passive base skill, because base action IDs are
    /// saved in Actions and count toward the total. Example: level 5, no potion and two base
    /// actions gives 6, so a save with 7 entries learns nothing and SkillPoints becomes 6.
    /// </summary>
    public void LoadGame(MonsterSaveGameData saveGameData) {
		SkillPoints = saveGameData.SkillPoints;
        UsedSkillPotion = saveGameData.UsedSkillPotion;
        Actions.Clear();
		ParentActions.Clear();
		Passives.Clear();

		int FREE_SKILLPOINTS = monster.Level + (UsedSkillPotion ? 0 :-1); 
		foreach(GameObject actionGO in BaseSkills) {
			PassiveSkill passive = actionGO.GetComponent<PassiveSkill>();
			if(passive != null) {
				Passives.Add(passive);
			} else {
				FREE_SKILLPOINTS++;
			}
        }
		
        // Exception erlauben, wenn wir mehr SS haben, als wir haben dürfen.
        // -> Ursache unbekannt, wird einfach gelöscht.
        if (saveGameData.PassivesEntries.Count + saveGameData.Actions.Count + saveGameData.ParentActions.Count > FREE_SKILLPOINTS) {
            SkillPoints = FREE_SKILLPOINTS;
        } else {
            // Otherwise the loaded SkillPoints stay, and each entry that cannot be placed adds one
            // point.
            foreach (PassiveSkillEntry passiveEntry in saveGameData.PassivesEntries) {
                LearnPassiveFromSavegame(passiveEntry);
            }

            foreach (int actionID in saveGameData.Actions) {
                LearnActiveFromSavegame(Actions, GameController.Instance.WorldData.GetReferenceable<BaseAction>(actionID));
            }
            foreach(int parentActionID in saveGameData.ParentActions) {
                LearnActiveFromSavegame(ParentActions, GameController.Instance.WorldData.GetReferenceable<BaseAction>(parentActionID));
            }
        }
		// Runs in both branches and unlearns entries whose prerequisite did not load.
		ValidateSkillTree();
	}

	/// <summary>
	/// Marks the first tree entry holding action as learned and adds action to list. If no entry
	/// holds it, nothing is added and a point is refunded.
	/// </summary>
	protected void LearnActiveFromSavegame(List<BaseAction> list, BaseAction action) {
		foreach(SkillTree skillTree in SkillTrees) {
			for(int n=0;n<SkillTree.TierCount;n++) {
				foreach(SkillTreeEntry entry in skillTree.GetSkillsByTier(n)) {
					if(entry.Skill == action) {
						entry.Learned = true;
						list.Add(action);
                        return;
					}
				}
			}
		}
		SkillPoints++;
	}

	/// <summary>
	/// OccurenceNr &gt;= 0 is the older format: it counts same-ID entries across all trees in tiers
	/// 0 to 2 only. The newer format counts only within tree SkillTreeNr. The instance added comes
	/// from WorldData by ID. If no entry matches, or SkillTreeNr is out of range, a point is
	/// refunded. Example: SkillTreeOccurence 1 skips the first same-ID entry and learns the second.
	/// </summary>
	protected void LearnPassiveFromSavegame(PassiveSkillEntry passive) {
		int occurances = 0;
		// fallback for the old loading type
		if(passive.OccurenceNr >= 0) {
			foreach(SkillTree skillTree in SkillTrees) {
				for(int j=0;j<3;j++) {
					foreach(SkillTreeEntry entry in skillTree.GetSkillsByTier(j)) {
						if(entry.Skill.ID == passive.SkillId) {
							if(occurances == passive.OccurenceNr) {
								entry.Learned = true;
								Passives.Add(GameController.Instance.WorldData.GetReferenceable<PassiveSkill>(passive.SkillId));
								return;
							} else {
								occurances++;
							}
						}
					}
				}
			}
		} else if(passive.SkillTreeNr < SkillTrees.Length) {
			SkillTree skillTree = SkillTrees[passive.SkillTreeNr];
			for(int i=0;i<SkillTree.TierCount;i++) {
				foreach(SkillTreeEntry entry in skillTree.GetSkillsByTier(i)) {
					if(entry.Skill.ID == passive.SkillId) {
						if(occurances == passive.SkillTreeOccurence) {
							entry.Learned = true;
							Passives.Add(GameController.Instance.WorldData.GetReferenceable<PassiveSkill>(passive.SkillId));
							return;
						} else {
							occurances++;
						}
					}
				}
			}
		}
		SkillPoints++;
	}

	/// <summary>
	/// From tier 1 upward, unlearns, and so refunds, every learned entry that has no prerequisite
	/// skill in the tier below.
	/// </summary>
	protected void ValidateSkillTree() {
		foreach(SkillTree skilltree in SkillTrees) {
			for(int n=1;n<SkillTree.TierCount;n++) {
				foreach(SkillTreeEntry entry in skilltree.GetSkillsByTier(n)) {
					if(entry.Learned && !skilltree.HasPrerequisiteSkill(entry.Skill, n-1)) {
						UnlearnSkill(entry);
					}
				}
			}
		}
	}
}
