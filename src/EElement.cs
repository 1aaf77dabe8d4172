/// <summary>
/// Neutral and the four elements come first, as ElementView indexes by the value: 1 to 4 are the
/// elements, 5 and 6 the physical and magical damage types.
/// </summary>
public enum EElement
{
	Neutral = 0,
	Fire = 1,
	Water = 2,
	Wind = 3,
	Earth = 4,
	Pyhsical = 5,
	Magical = 6,
	None = 7,
	Debuff = 8
}
