using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds five designer-filled tiers of skill prefabs and builds a parallel list of learnable
/// entries per tier. Tiers are addressed by a zero-based index 0..4.
/// </summary>
public class SkillTree : MonoBehaviour
{
    public List<GameObject> Tier1Skills;
    public List<GameObject> Tier2Skills;
    public List<GameObject> Tier3Skills;
    public List<GameObject> Tier4Skills;
    public List<GameObject> Tier5Skills;

    protected List<SkillTreeEntry> Tier1SkillEntries;
    protected List<SkillTreeEntry> Tier2SkillEntries;
    protected List<SkillTreeEntry> Tier3SkillEntries;
    protected List<SkillTreeEntry> Tier4SkillEntries;
    protected List<SkillTreeEntry> Tier5SkillEntries;

    public static int TierCount = 5;

    private void Awake()
    {
        // Entries are built in Awake so that other components can query tiers from their own
        // Start. Each tier list must be assigned in the inspector, or the foreach in
        // SetupSkillEntries throws.
        SetupSkillEntries(out Tier1SkillEntries, Tier1Skills);
        SetupSkillEntries(out Tier2SkillEntries, Tier2Skills);
        SetupSkillEntries(out Tier3SkillEntries, Tier3Skills);
        SetupSkillEntries(out Tier4SkillEntries, Tier4Skills);
        SetupSkillEntries(out Tier5SkillEntries, Tier5Skills);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Prefabs without a BaseSkill component are skipped, so an entry list can be shorter than its
    /// prefab list and indices of the two lists need not match.
    /// </summary>
    void SetupSkillEntries(out List<SkillTreeEntry> skillEntries, List<GameObject> skills)
    {
        skillEntries = new List<SkillTreeEntry>();

        foreach(GameObject skillPrefab in skills)
        {
            BaseSkill skill = skillPrefab.GetComponent<BaseSkill>();
            if (skill != null)
            {
                SkillTreeEntry entry = new SkillTreeEntry();
                entry.Skill = skill;
                skillEntries.Add(entry);
            }
        }
    }

    public List<SkillTreeEntry> GetFirstAvailableTier()
    {
        // Returns the lowest tier with at least one entry;
        // if every tier is empty, the empty tier 1 list is returned, never null.
        for (int tier = 0; tier < TierCount; tier++)
        {
            if (GetSkillsByTier(tier).Count > 0)
            {
                return GetSkillsByTier(tier);
            }
        }

        return Tier1SkillEntries;
    }

    public List<SkillTreeEntry> GetSkillsByTier(int tier)
    {
        switch(tier)
        {
            case 0:
                return Tier1SkillEntries;
            case 1:
                return Tier2SkillEntries;
            case 2:
                return Tier3SkillEntries;
            case 3:
                return Tier4SkillEntries;
            case 4:
                return Tier5SkillEntries;
            // Any index outside 0..4 falls back to tier 1 instead of throwing, so
            // GetSkillsByTier(tier + 1) on the last tier returns tier 1.
            default:
                return Tier1SkillEntries;
        }
    }

    /// <summary>
    /// Returns true if the skill has a prerequisite skill or is on a tier that doesn't require prerequisites.
    /// </summary>
    public bool HasPrerequisiteSkill(BaseSkill skill, int tier)
    {
        // An empty tier has nothing to gate, so any skill on it counts as available.
        List<SkillTreeEntry> currentTier = GetSkillsByTier(tier);
        if (currentTier.Count == 0)
        {
            return true;
        }

        // For sublevels, check if the parent skill was learned before
        BaseAction action = skill as BaseAction;
        // A leveled action is available only when its own ParentAction is on this same tier and
        // already learned; a parent on another tier never unlocks it.
        if (action != null && action.ParentAction != null)
        {
            foreach(SkillTreeEntry entry in currentTier)
            {
                BaseAction lastLevel = entry.Skill as BaseAction;
                if (lastLevel == null)
                {
                    continue;
                }

                if (lastLevel == action.ParentAction && entry.Learned == true)
                {
                    return true;
                }
            }

            return false;
        }
        // Check if the first skill of the current tier was already learnd to fast forward if so (The rest will follow regardless)
        else if (currentTier[0].Learned == true)
        {
            return true;
        }
        else
        {
            // Otherwise a skill is available once any learned action on this tier is the parent of
            // some action on the next tier. On tier index 4 the next tier wraps to tier 1 because
            // of the default case above.
            List<SkillTreeEntry> nextTier = GetSkillsByTier(tier + 1);
            foreach (SkillTreeEntry entry in currentTier)
            {
                BaseAction lastLevel = entry.Skill as BaseAction;
                if (lastLevel == null)
                {
                    continue;
                }

                // if the current skill (the one with a parent action) has the parentactton = last level of the current tier
                foreach (SkillTreeEntry nextEntry in nextTier)
                {
                    BaseAction nextLevel = nextEntry.Skill as BaseAction;
                    if (nextLevel == null)
                    {
                        continue;
                    }

                    if (lastLevel == nextLevel.ParentAction && entry.Learned == true)
                    {
                        return true;
                    }
                }
            }
        }

        // No prerequisites
        return false;
    }

    /// <summary>
    /// Returns true if the skill has a next level skill (action levels).
    /// </summary>
    public bool HasNextLevelSkill(BaseSkill skill, int tier)
    {
        // Only actions can have levels; any other skill reports no next level.
        BaseAction action = skill as BaseAction;
        if (action == null)
        {
            return false;
        }

        // The follow-up level is searched only within the given tier, not the one after it.
        List<SkillTreeEntry> currentTier = GetSkillsByTier(tier);
        foreach (SkillTreeEntry entry in currentTier)
        {
            BaseAction temp = entry.Skill as BaseAction;
            if (temp == null)
            {
                continue;
            }

            if (temp.ParentAction == action)
            {
                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// Per-run learning state for one skill in the tree. Learned starts false.
/// </summary>
public class SkillTreeEntry
{
    public BaseSkill Skill { get; set; }
    public bool Learned { get; set; }

    void Start()
    {

    }

    void Update()
    {

    }
}
