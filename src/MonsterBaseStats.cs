/// <summary>
/// A struct, so copies can be added to without changing the monster's own values.
/// </summary>
[System.Serializable]
public struct MonsterBaseStats
{
	public int attack;
	public int magic;
	public int defense;
	public int health;
	public int mana;
}
