/*
 * A castable action whose modifier components live on the same object. ParentAction links form an
 * upgrade line: an action with an empty Name borrows its name and level from its parent, an empty
 * Icon borrows the parent's icon, and GetCastableAction falls back along that line when mana is
 * short. StartAction stores caster and target, Update runs the action for Duration seconds, and
 * FinishAction resolves deaths and post-attack hooks before destroying the object. GetTooltip
 * joins the modifiers' tooltips in a fixed order.
 */
using UnityEngine;

public class BaseAction : BaseSkill 
{
	public ITargetable Target { get; set; }

	public Monster Caster { get; set; }

	public int Mana;

	public ETargetType TargetType;

	public float Duration;

	public bool IsDefaultAction;

	public BaseAction ParentAction;

	public bool SpecialAttackAnimation;

	public string Tooltip = string.Empty;

	public float Timer { get; protected set; }

	/// <summary>
	/// True when the two parent chains share any action, so two upgrades of the same parent count
	/// as one line.
	/// </summary>
	public bool IsSameActionLine(BaseAction otherAction)
	{
		if (otherAction == this)
		{
			return true;
		}
		else
		{
			if (otherAction.ParentAction != null)
			{
				if (IsSameActionLine(otherAction.ParentAction))
				{
					return true;
				}
			}

			if (ParentAction != null)
			{
				if (ParentAction.IsSameActionLine(otherAction))
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool CanUseAction(Monster monster)
	{
		// A shield burst needs shield to convert; see ActionShieldBurst.
		if (GetComponent<ActionShieldBurst>() != null && monster.Shield == 0)
		{
			return false;
		}

		return GetManaCost(monster) <= monster.CurrentMana;
	}

	public override string GetName()
	{
		if (Name == string.Empty && ParentAction != null)
		{
			return ParentAction.GetName();
		}

		return base.GetName();	
	}

	public override string GetFullName()
	{
		if (Name == string.Empty && ParentAction != null)
		{
			// Example: an unnamed action whose parent is named "Fireball" reads "Fireball Lvl 2".
			return GetName() + " Lvl " + GetActionLevel();
		}

		return GetName();
	}


	public override string GetIcon()
	{
		if (ParentAction != null && Icon == string.Empty)
		{
			return ParentAction.GetIcon();
		}

		return Icon;
	}

	public int GetActionLevel()
	{
		// Counts unnamed links up to and including the first named action: a named action followed
		// by two unnamed upgrades gives level 3.
		if (ParentAction != null && Name == string.Empty)
		{
			return 1 + ParentAction.GetActionLevel();
		}

		return 1;
	}

	public override string GetIconInfo()
	{
		if (IsDefaultAction)
		{
			return string.Empty;
		}
		else
		{
			return GetActionLevel().ToString();
		}
	}

	public BaseAction GetCastableAction(Monster monster)
	{
		// Walks toward the root to the first affordable level: with costs of 30 and 20 and 25 mana
		// it returns the 20 one. The root is returned even when it is unaffordable.
		if (monster.CurrentMana >= GetManaCost(monster))
		{
			return this;
		}

		if (ParentAction == null)
		{
			return this;
		}

		return ParentAction.GetCastableAction(monster);
	}

	public int GetManaCost(Monster monster)
	{
		// Unity's implicit bool is false for null or destroyed monsters, which pay the raw Mana.
		if (monster)
		{
			// The buff multiplier and skill modifier add: Mana 20 with 1 and -0.25 costs 15.
			return Mathf.RoundToInt(Mana * (monster.BuffManager.GetManaMultiplier() + monster.SkillManager.GetManaModifier(this)));
		}
		else
        {
        	return Mana;
        }
	}

	public virtual void StartAction(Monster Caster, ITargetable target)
	{
		Target = target;
		this.Caster = Caster;
	}

	public virtual void Update()
	{
		Timer += Time.deltaTime;

		// Duration 0 finishes on the first Update.
		if (Timer >= Duration)
		{
			FinishAction();
		}
	}

	protected void FinishAction()
	{
		// Any target that is not a Monster is cast to MonsterList, and the cast throws if it is
		// something else.
		if (Target is Monster)
		{
			((Monster)Target).CheckDeath();

			if (GetComponent<ActionDamage>() != null)
			{
				((Monster)Target).SkillManager.AfterBeingAttacked(Caster);
			}
		}
		else
		{
			MonsterList list = (MonsterList)Target;
			foreach (Monster monster in list.Monsters)
			{
				monster.CheckDeath();

				if (GetComponent<ActionDamage>() != null)
				{
					monster.SkillManager.AfterBeingAttacked(Caster);
				}
			}
		}

		// Targets are resolved first, then the caster's death is checked, then its state manager
		// is told the action ended.
		Caster.CheckDeath();
		Caster.StateManager.ActionFinished();

		// Also destroys the modifier components on this object, so any of their queued effects
		// that have not fired yet never apply.
		Destroy(gameObject);
	}

	public override string GetInfoText()
	{
		// Shows the cost for the combat's current monster, not for a particular caster.
		int manaCost = GetManaCost(GameController.Instance.Combat.CurrentMonster);
		if (manaCost == 0)
		{
			return "-";
		}
		else
		{
			return manaCost.ToString();
		}
	}

    public override string GetTooltip(Monster monster)
    {
        if (Tooltip != string.Empty)
        {
            return Tooltip;
        }

        string result = string.Empty;

        ActionRedirect modifierActionRedirect = GetComponent<ActionRedirect>();
        if (modifierActionRedirect != null)
        {
            result += modifierActionRedirect.GetTooltip(this);
        }

        ActionDamage modifierActionDamage = GetComponent<ActionDamage>();
        if (modifierActionDamage != null)
        {
            result += modifierActionDamage.GetTooltip(this);
        }

        ActionRevive modifierActionRevive = GetComponent<ActionRevive>();
        if (modifierActionRevive != null)
        {
            result += modifierActionRevive.GetTooltip(this);
        }

        ActionHeal modifierActionHeal = GetComponent<ActionHeal>();
        if (modifierActionHeal != null)
        {
            result += modifierActionHeal.GetTooltip(this);
        }

        ActionShield modifierActionShield = GetComponent<ActionShield>();
        if (modifierActionShield != null)
        {
            result += modifierActionShield.GetTooltip(this);
        }

        ActionBuff modifierActionBuff = GetComponent<ActionBuff>();
        if (modifierActionBuff != null)
        {
            result += modifierActionBuff.GetTooltip(this);
        }

        ActionDebuff modifierActionDebuff = GetComponent<ActionDebuff>();
        if (modifierActionDebuff != null)
        {
            result += modifierActionDebuff.GetTooltip(this);
        }

        ActionDebuffOnHit modifierActionDebuffOnHit = GetComponent<ActionDebuffOnHit>();
        if (modifierActionDebuffOnHit != null)
        {
            result += modifierActionDebuffOnHit.GetTooltip(this);
        }

        ActionRemoveDebuff modifierActionRemoveDebuff = GetComponent<ActionRemoveDebuff>();
        if (modifierActionRemoveDebuff != null)
        {
            result += modifierActionRemoveDebuff.GetTooltip(this);
        }

        ActionSpecialBuff modifierActionSpecialBuff = GetComponent<ActionSpecialBuff>();
        if (modifierActionSpecialBuff != null)
        {
            result += modifierActionSpecialBuff.GetTooltip(this);
        }

        ActionConditionalDamage modifierActionDamageBasedOnPoison = GetComponent<ActionConditionalDamage>();
        if (modifierActionDamageBasedOnPoison != null)
        {
            result += modifierActionDamageBasedOnPoison.GetTooltip();
        }
        
        return result;
    }
}
