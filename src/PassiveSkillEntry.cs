/// <summary>
/// A learned passive in a save. OccurenceNr -1 means SkillTreeNr and SkillTreeOccurence locate
/// the tree entry; 0 or more is the older count over every tree.
/// </summary>
[System.Serializable]
public struct PassiveSkillEntry
{
	public int OccurenceNr;
	public int SkillId;
	public int SkillTreeNr;
	public int SkillTreeOccurence;
}
