/// <summary>
/// Category of a localized text. Lookups use the text itself as key, so the category is not used
/// to find the translation.
/// </summary>
public enum ELoca
{
	UI,
	Buffs,
	BuffDescription,
	ItemDescription,
	Dialogue,
	KeeperRank
}
