using System.Collections.Generic;

/// <summary>
/// Journal record of a monster met by the player.
/// </summary>
[System.Serializable]
public struct MonsterData
{
	public int MonsterId;
	public bool Hatched;
	public List<BaseItem> ReceivedItems;
}
