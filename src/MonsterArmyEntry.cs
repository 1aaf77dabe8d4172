/// <summary>
/// A monster donated to the army; Shift holds an EShift as int.
/// </summary>
[System.Serializable]
public struct MonsterArmyEntry
{
	public int MonsterId;
	public int Level;
	public int Experience;
	public int Shift;
}
