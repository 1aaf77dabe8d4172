/// <summary>
/// Ranks in ascending order from 0; the code steps through them by value.
/// </summary>
public enum EKeeperRank
{
	KeeperAspirant = 0,
	KeeperNovice = 1,
	KeeperSeeker = 2,
	KeeperLancer = 3,
	KeeperRanger = 4,
	KeeperKnight = 5,
	KeeperDragoon = 6,
	KeeperMaster = 7
}
