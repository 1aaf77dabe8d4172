/// <summary>
/// Six encounter kinds numbered from 0 in declared order, Normal first.
/// </summary>
public enum EEncounterType
{
	Normal,
	Champion,
	ChampionChallenge,
	GuaranteedEggDrop,
	InfinityArena,
	KeeperBattle
}
