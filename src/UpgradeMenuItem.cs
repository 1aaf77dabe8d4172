/// <summary>
/// Marks an upgrade entry with the monster wearing the equipment and shows its portrait; null hides
/// the portrait for inventory entries.
/// </summary>
public class UpgradeMenuItem : UnityEngine.MonoBehaviour
{
	public MonsterPortrait Portrait;
	public Monster Monster
	{
		get;
		protected set;
	}

	public void SetOwner(Monster monster)
	{
		this.Monster = monster;
		this.Portrait.gameObject.SetActive(monster != null);
		if (monster != null)
		{
			this.Portrait.SetMonster(monster);
			this.Portrait.SetSelected(true);
		}
	}
}
