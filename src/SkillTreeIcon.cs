/*
 * Draws one skill slot in a tier row of a skill tree: the skill icon, a learned outline, level
 * text, and connector lines to the tiers above and below. SkillTreeView.Init positions the slot
 * and then calls SetSkill, which stores the entry and decides learnability from the prerequisite
 * flag and the monster's level. SetSkill then sets which connectors are shown, their colours and
 * depth, and how wide the horizontal connector is. Update recolours the outline and connectors
 * each frame once the skill is learned. The slot also serves as a selectable target, with its icon
 * sprite as bounds.
 */
using UnityEngine;
public class SkillTreeIcon : MonoBehaviour, ISelectionViewSelectable
{
	public tk2dSprite Icon;
	public tk2dTiledSprite UpperConnector;
	public tk2dTiledSprite LowerConnector;
	public tk2dTiledSprite HorizontalConnector;
	public tk2dSlicedSprite Outline;
	public tk2dTextMesh Level;
	public SkillTreeEntry Skill
	{
		get;
		set;
	}
	
	public SkillTreeView SkillTreeView
	{
		get;
		protected set;
	}
	
	public int Index
	{
		get;
		set;
	}
	
	/// <summary>
	/// Set by SkillTreeView.Init to the slot's position counted from the first filled slot. For
	/// example, with 5 slots and 3 skills, slots 1 to 3 get 0 to 2.
	/// </summary>
	public int IndexOfActive
	{
		get;
		set;
	}
	
	public bool IsLearnable
	{
		get;
		protected set;
	}
	
	/// <summary>
	/// Read by SkillTreeView.GetRelatedIconWithConnector when the tier below aims its horizontal
	/// connectors.
	/// </summary>
	public bool HasLowerConnector
	{
		get;
		protected set;
	}
	
	/// <summary>
	/// True when at least one skill in the next tier is learned. Update and SetSkill then give the
	/// lower connector the learned colour and depth.
	/// </summary>
	public bool HasLowerSkillLearned
	{
		get;
		protected set;
	}

	void Start ()
	{
	}
	
	void Update ()
	{
		float f = 0.5f + 0.5f * Mathf.Sin(Time.time * 3f + Index);
		// A learned skill has its outline set to the learned colour every frame. Its lower
		// connector gets that colour only if something below is learned.
		if (Skill != null && Skill.Learned)
		{
			Outline.color = GameDefines.GetLearnedSkillColor();
			if (HasLowerSkillLearned)
			{
				LowerConnector.color = GameDefines.GetLearnedSkillColor();
			}
		}
		// The upper and horizontal connectors turn the learned colour only when the upper
		// connector is shown and the skill is both learnable and learned.
		if (UpperConnector.gameObject.activeSelf && IsLearnable && Skill.Learned)
		{
			UpperConnector.color = GameDefines.GetLearnedSkillColor();
			HorizontalConnector.color = GameDefines.GetLearnedSkillColor();
		}
	}
	
	public void SetSkill(SkillTreeView skillTreeView, SkillTreeEntry skill, int tier, bool hasLowerConnector, bool isLearnable)
	{
		SkillTreeView = skillTreeView;
		Skill = skill;
		// Both the prerequisite flag and the level gate must pass. For example, in a tier-3 view a
		// level-15 monster gets false even when isLearnable is true, because 20 is required.
		IsLearnable = (isLearnable && !(SkillTreeView.Monster.Level < GetRequiredLevel()));
		HasLowerConnector = hasLowerConnector;
		HasLowerSkillLearned = false;
		// Only BaseAction skills show level text; any other skill kind hides it.
		BaseAction baseAction = skill.Skill as BaseAction;
		if (baseAction != null)
		{
			Level.text = baseAction.GetIconInfo();
			Level.gameObject.SetActive(true);
		}
		else
		{
			Level.gameObject.SetActive(false);
		}
		if (tier == 0)
		{
			// Tier 0 gets a fixed 2 by 6 lower connector.
			LowerConnector.dimensions = new Vector2(2f, 6f);
		}
		if (hasLowerConnector)
		{
			// Scans the next tier and stops at the first learned skill, since one is enough.
			foreach (SkillTreeEntry current in SkillTreeView.SkillTree.GetSkillsByTier(tier + 1))
			{
				if (current.Learned)
				{
					HasLowerSkillLearned = true;
					break;
				}
			}
		}
		if (skill != null)
		{
			base.gameObject.SetActive(true);
			base.gameObject.SetActive(true);
			Icon.SetSprite(skill.Skill.GetIcon());
			UpdateColor();
		}
		// Tier 0 never has upper connectors. Other tiers have them only when the tier above
		// contains skills.
		bool hasUpperTier = tier != 0 && SkillTreeView.SkillTree.GetSkillsByTier(tier - 1).Count > 0;
		UpperConnector.gameObject.SetActive(hasUpperTier);
		HorizontalConnector.gameObject.SetActive(hasUpperTier);
		LowerConnector.gameObject.SetActive(hasLowerConnector);
		// The lower connector is light grey when the skill is learned and the level requirement is
		// met, and dark blue-grey otherwise.
		LowerConnector.color = ((skill.Learned && SkillTreeView.Monster.Level >= GetRequiredLevel()) ? new Color(0.3f, 0.3f, 0.3f) : new Color(0.12f, 0.15f, 0.18f));
		// These two colours use the raw isLearnable argument, not the level-checked IsLearnable
		// property.
		HorizontalConnector.color = ((!isLearnable) ? new Color(0.12f, 0.15f, 0.18f) : new Color(0.3f, 0.3f, 0.3f));
		UpperConnector.color = ((!isLearnable) ? new Color(0.12f, 0.15f, 0.18f) : new Color(0.3f, 0.3f, 0.3f));
		// Learned pieces sit at z 0.2, the rest at 0.25, and non-learnable horizontal bars at
		// 0.26. Adding Index times 0.001 gives sibling horizontal connectors distinct depths.
		if (skill.Learned)
		{
			UpperConnector.transform.localPosition = Utils.VectorChangeZ(UpperConnector.transform.localPosition, 0.2f);
			HorizontalConnector.transform.localPosition = Utils.VectorChangeZ(HorizontalConnector.transform.localPosition, 0.2f + Index * 0.001f);
		}
		else if (isLearnable)
		{
			UpperConnector.transform.localPosition = Utils.VectorChangeZ(UpperConnector.transform.localPosition, 0.25f);
			HorizontalConnector.transform.localPosition = Utils.VectorChangeZ(HorizontalConnector.transform.localPosition, 0.25f + Index * 0.001f);
		}
		else
		{
			UpperConnector.transform.localPosition = Utils.VectorChangeZ(UpperConnector.transform.localPosition, 0.25f);
			HorizontalConnector.transform.localPosition = Utils.VectorChangeZ(HorizontalConnector.transform.localPosition, 0.26f + Index * 0.001f);
		}
		if (HasLowerSkillLearned)
		{
			LowerConnector.transform.localPosition = Utils.VectorChangeZ(LowerConnector.transform.localPosition, 0.2f);
		}
		else
		{
			LowerConnector.transform.localPosition = Utils.VectorChangeZ(LowerConnector.transform.localPosition, 0.25f);
		}
		if (hasUpperTier)
		{
			// Looks up the view for the previous tier and takes a learned icon there that has a
			// lower connector. Slots with Index 0 or 1 search from the right, others from the
			// left; if none is found the target is the origin.
			Vector3 relatedIconPosition = UIController.Instance.IngameMenu.Skills.GetFullSkillTreeView(SkillTreeView).GetByTier(tier - 1).GetRelatedIconWithConnector(Index < 2);
			// The width is the horizontal gap plus 2. For example, a target at x -20 and this icon
			// at x 20 give 42.
			HorizontalConnector.dimensions = new Vector2(Mathf.Abs(relatedIconPosition.x - base.transform.localPosition.x) + 2f, 2f);
			// If the target lies to the left, the bar is anchored at its right end at x 1 so it
			// grows leftward. Otherwise it is anchored at its left end at x -1 and grows
			// rightward.
			if (relatedIconPosition.x < base.transform.localPosition.x)
			{
				HorizontalConnector.anchor = tk2dBaseSprite.Anchor.MiddleRight;
				HorizontalConnector.transform.localPosition = Utils.VectorChangeX(HorizontalConnector.transform.localPosition, 1f);
			}
			else
			{
				HorizontalConnector.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
				HorizontalConnector.transform.localPosition = Utils.VectorChangeX(HorizontalConnector.transform.localPosition, -1f);
			}
		}
	}
	
	/// <summary>
	/// Depends on the owning view's tier, not the entry. Tiers 0 and 1 need level 0, 2 needs 10, 3
	/// needs 20, 4 needs 30, and any other tier needs 0.
	/// </summary>
	public int GetRequiredLevel()
	{
		int tier = SkillTreeView.Tier;
		switch (tier)
		{
		case 0:
		case 1:
			return 0;
		case 2:
			return 10;
		case 3:
			return 20;
		case 4:
			return 30;
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// There are three looks. Learned shows the outline in grey, learnable is darker grey, and
	/// locked is dark grey at 0.15 alpha for the icon and 0.2 for the text.
	/// </summary>
	public void UpdateColor()
	{
		Outline.gameObject.SetActive(Skill.Learned);
		if (Skill.Learned)
		{
			Icon.color = Color.gray;
			Level.color = Color.gray;
		}
		else if (IsLearnable)
		{
			Icon.color = new Color(0.25f, 0.25f, 0.25f);
			Level.color = new Color(0.25f, 0.25f, 0.25f);
		}
		else
		{
			Icon.color = new Color(0.25f, 0.25f, 0.25f, 0.15f);
			Level.color = new Color(0.25f, 0.25f, 0.3f, 0.2f);
		}
		ColorTweenOverwriter.Add(Icon.gameObject, false);
	}
	
	public tk2dBaseSprite GetBoundingSprite()
	{
		return Icon;
	}
	
	public virtual Vector3 GetArrowOffset()
	{
		return Vector3.zero;
	}
	
	public Vector3 GetTargetPosition()
	{
		return base.transform.position;
	}
}
