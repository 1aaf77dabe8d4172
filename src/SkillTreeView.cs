/*
 * Lays out one tier row of a skill tree for a monster. Init stores the monster, tree and tier,
 * sizes the background, places every icon slot 20 units apart and hides it. It then gives each
 * skill of the tier to a slot chosen from the centre outward, and that slot's SetSkill shows it
 * again. Icons in the tier below call GetRelatedIconWithConnector to aim their horizontal
 * connectors. The leftmost and rightmost queries report the outer shown slots.
 */
using System.Collections.Generic;
using UnityEngine;
public class SkillTreeView : MonoBehaviour
{
	public List<SkillTreeIcon> Icons;
	public tk2dSlicedSprite Background;
	public tk2dTextMesh TBD;
	public float TotalWidth
	{
		get
		{
			return Background.dimensions.x;
		}
	}

	public int Tier
	{
		get;
		protected set;
	}
	
	public int SkillCount
	{
		get;
		protected set;
	}
	
	public SkillTree SkillTree
	{
		get;
		protected set;
	}
	
	public int MaxSkills
	{
		get;
		protected set;
	}
	
	public Monster Monster
	{
		get;
		protected set;
	}

	void Start ()
	{
	}
	
	void Update ()
	{
	}
	
	/// <summary>
	/// Returns the local position of the first learned icon with a lower connector, scanning from
	/// the right end when mostRight is set. Returns Vector3.zero when none qualifies.
	/// </summary>
	public Vector3 GetRelatedIconWithConnector(bool mostRight)
	{
		if (mostRight)
		{
			for (int i = Icons.Count - 1; i >= 0; i--)
			{
				if (Icons[i].Skill != null && Icons[i].Skill.Learned && Icons[i].HasLowerConnector)
				{
					return Icons[i].transform.localPosition;
				}
			}
		}
		else
		{
			for (int j = 0; j < Icons.Count; j++)
			{
				if (Icons[j].Skill != null && Icons[j].Skill.Learned && Icons[j].HasLowerConnector)
				{
					return Icons[j].transform.localPosition;
				}
			}
		}
		return Vector3.zero;
	}
	
	public void Init(Monster monster, SkillTree tree, int tier, int maxSkills)
	{
		Monster = monster;
		base.gameObject.SetActive(true);
		Tier = tier;
		SkillTree = tree;
		MaxSkills = maxSkills;
		// Clearing Skill makes slots left unused by this tier fail the null check in
		// GetRelatedIconWithConnector.
		ClearSkills();
		TBD.gameObject.SetActive(tier >= 4);
		Vector2 dimensions = Background.dimensions;
		// The width is 20 per possible skill plus 10, so 4 skills give 90.
		dimensions.x = maxSkills * 20 + 10;
		if (tier == 0)
		{
			dimensions.y = 52f;
			Background.transform.localPosition = new Vector3(0f, -15f, 0f);
		}
		else if (tier == 1)
		{
			// Tier 1 hides its background, though the new dimensions are still assigned below.
			Background.gameObject.SetActive(false);
		}
		Background.dimensions = dimensions;
		List<SkillTreeEntry> skillsByTier = tree.GetSkillsByTier(tier);
		SkillCount = skillsByTier.Count;
		// The shift is 10 when the tier has an even number of skills and 0 when odd. For example,
		// 4 skills give (5 % 2) * 10 = 10.
		float evenCountShift = 10 * ((skillsByTier.Count + 1) % 2);
		for (int i = 0; i < Icons.Count; i++)
		{
			Vector3 localPosition = Icons[i].transform.localPosition;
			// With 5 slots and 4 skills the x values are -50, -30, -10, 10 and 30. The filled
			// slots 1 to 4 then sit at -30, -10, 10 and 30, centred on 0.
			localPosition.x = (i - Icons.Count / 2) * 20 - evenCountShift;
			Icons[i].transform.localPosition = localPosition;
			Icons[i].gameObject.SetActive(false);
			Icons[i].Index = i;
			Icons[i].IndexOfActive = i - (1 + Icons.Count - SkillCount) / 2;
		}
		if (SkillCount > 0)
		{
			for (int j = 0; j < skillsByTier.Count; j++)
			{
				SkillTreeIcon iconForSkill = GetIconForSkill(j);
				// Tier 0 skills are always learnable; deeper ones need a prerequisite in the tier
				// above.
				bool isLearnable = tier == 0 || tree.HasPrerequisiteSkill(skillsByTier[j].Skill, tier - 1);
				// The first skill counts as having a follow-up regardless of the tree.
				bool hasNextLevelSkill = j == 0 || tree.HasNextLevelSkill(skillsByTier[j].Skill, tier + 1);
				// Only tiers below 3 draw lower connectors, and only when the next tier holds
				// skills.
				bool hasLowerConnector = tier < 3 && tree.GetSkillsByTier(tier + 1).Count > 0 && hasNextLevelSkill;
				iconForSkill.SetSkill(this, skillsByTier[j], tier, hasLowerConnector, isLearnable);
			}
		}
	}
	
	private void ClearSkills()
	{
		for (int i = 0; i < Icons.Count; i++)
		{
			Icons[i].Skill = null;
		}
	}
	
	private SkillTreeIcon GetIconForSkill(int index)
	{
		// Even indexes go left and odd ones go right. Skill 0 takes the centre slot, then 1, 2 and
		// 3 take centre+1, centre-1 and centre+2; with 5 slots that is 2, 3, 1, 4.
		int side = index % 2 * 2 - 1;
		int iconIndex = Icons.Count / 2 + (index + 1) / 2 * side;
		return Icons[iconIndex];
	}
	
	public SkillTreeIcon GetLeftmostActiveSkill()
	{
		for (int i = 0; i < Icons.Count; i++)
		{
			if (Icons[i].gameObject.activeSelf)
			{
				return Icons[i];
			}
		}
		return null;
	}
	
	public SkillTreeIcon GetRightmostActiveSkill()
	{
		for (int i = Icons.Count - 1; i >= 0; i--)
		{
			if (Icons[i].gameObject.activeSelf)
			{
				return Icons[i];
			}
		}
		return null;
	}
}
