/// <summary>
/// Fills a skill tooltip panel with a skill's icon, name, description and subtitle, slides it in or
/// out, and feeds the shared buff info overlay with every buff and debuff the skill's components or
/// passive data expose. Awake records the layout position that ShowTooltip and Hide tween against,
/// and isVisible keeps repeated show or hide calls from restarting the slide. Show and Hide pass
/// the same two positions to PositionTween in opposite order, so each slide reverses the other.
/// </summary>
public class SkillTooltip : UnityEngine.MonoBehaviour
{
	public tk2dSlicedSprite Root;
	public tk2dSprite Icon;
	public tk2dTextMesh Name;
	public tk2dTextMesh Description;
	public tk2dTextMesh SubTitle;
	private UnityEngine.Vector3 originPos;
	private bool isVisible;
	public SkillTooltip()
	{
	}
	public void ShowTooltip(BaseSkill skill, Monster monster)
	{
		this.gameObject.SetActive(true);
		// The slide only runs when coming from hidden, so calling ShowTooltip again for another
		// skill just refreshes the contents in place.
		if (!this.isVisible)
		{
			UnityEngine.Vector3 to = this.originPos;
			// The offset position sits one panel height below the resting spot: with originPos.y 0
			// and a Root height of 40, the tween uses y -40 and y 0.
			to.y -= this.Root.dimensions.y;
			PositionTween.StartTween(this.gameObject, to, this.originPos, 0.1f, PositionTween.Type.Linear, 0f);
		}
		this.isVisible = true;
		this.Icon.SetSprite(skill.GetIcon());
		if (skill is BaseAction)
		{
			this.Name.text = ((BaseAction)skill).GetFullName();
		}
		else
		{
			this.Name.text = skill.GetName();
		}
		this.Description.text = skill.GetTooltip(monster);
		// Any skill that is not a PassiveSkill is handled as a BaseAction here.
		if (skill is PassiveSkill)
		{
			this.SubTitle.text = GameDefines.FormatTextAsInfo(Utils.LOCA("Passive", ELoca.UI));
		}
		else
		{
			BaseAction baseAction = (BaseAction)skill;
			if (baseAction.IsDefaultAction)
			{
				this.SubTitle.text = Utils.LOCA("Default Action", ELoca.UI);
			}
			else
			{
				int manaCost = baseAction.GetManaCost(monster);
				this.SubTitle.text = Utils.LOCA("Mana", ELoca.UI) + ": " + GameDefines.FormatTextAsInfo(manaCost.ToString());
			}
		}
		ActionBuff actionBuff = skill.GetComponent<ActionBuff>();
		ActionDebuff actionDebuff = skill.GetComponent<ActionDebuff>();
		ActionDebuffOnHit actionDebuffOnHit = skill.GetComponent<ActionDebuffOnHit>();
		ActionSpecialBuff actionSpecialBuff = skill.GetComponent<ActionSpecialBuff>();
		ActionDamage actionDamage = skill.GetComponent<ActionDamage>();
		PassiveSkill passiveSkill = skill as PassiveSkill;
		bool hasBuffInfo = false;
		// Clearing first stops entries from the previously shown skill from staying in the
		// overlay.
		UIController.Instance.BuffInfoOverlay.ClearSkills();
		if (actionBuff != null)
		{
			UIController.Instance.BuffInfoOverlay.SetInfoAvailable(actionBuff.Buffs);
			hasBuffInfo = true;
		}
		if (actionDebuff != null)
		{
			UIController.Instance.BuffInfoOverlay.SetInfoAvailable(actionDebuff.Debuffs);
			hasBuffInfo = true;
		}
		else if (actionDebuffOnHit != null)
		{
			UIController.Instance.BuffInfoOverlay.SetInfoAvailable(actionDebuffOnHit.GetOverlayDebuffs());
			hasBuffInfo = true;
		}
		if (actionSpecialBuff != null)
		{
			UIController.Instance.BuffInfoOverlay.SetInfoAvailable(BuffManager.CreateSpecialBuff(actionSpecialBuff.Buff));
			hasBuffInfo = true;
		}
		if (actionDamage != null && actionDamage.TriggersBleed)
		{
			UIController.Instance.BuffInfoOverlay.SetInfoAvailable(BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Bleed));
			hasBuffInfo = true;
		}
		if (passiveSkill != null)
		{
			System.Collections.Generic.List<BuffManager.DebuffType> overlayDebuffs = passiveSkill.GetOverlayDebuffs();
			if (overlayDebuffs != null)
			{
				UIController.Instance.BuffInfoOverlay.SetInfoAvailable(overlayDebuffs);
				hasBuffInfo = true;
			}
			System.Collections.Generic.List<BuffManager.BuffType> overlayBuffs = passiveSkill.GetOverlayBuffs();
			if (overlayBuffs != null)
			{
				UIController.Instance.BuffInfoOverlay.SetInfoAvailable(overlayBuffs);
				hasBuffInfo = true;
			}
			SpecialBuff overlaySpecialBuff = passiveSkill.GetOverlaySpecialBuff(monster.BuffManager);
			if (overlaySpecialBuff != null)
			{
				UIController.Instance.BuffInfoOverlay.SetInfoAvailable(overlaySpecialBuff);
				hasBuffInfo = true;
			}
		}
		// The flag makes the overlay report no info when none of the sources above added anything.
		if (!hasBuffInfo)
		{
			UIController.Instance.BuffInfoOverlay.SetUnavailable();
		}
	}
	public void Hide()
	{
		if (this.isVisible)
		{
			UnityEngine.Vector3 from = this.originPos;
			from.y -= this.Root.dimensions.y;
			PositionTween.StartTween(this.gameObject, this.originPos, from, 0.1f, PositionTween.Type.Linear, 0f);
			this.isVisible = false;
			// The overlay is only reset when the tooltip was showing, so extra Hide calls do
			// nothing.
			UIController.Instance.BuffInfoOverlay.SetUnavailable();
		}
	}
	private void Awake()
	{
		// Taken in Awake, before Start deactivates the object, so both tweens measure from the
		// layout position.
		this.originPos = base.transform.localPosition;
	}
	private void Start()
	{
		this.gameObject.SetActive(false);
	}
}
