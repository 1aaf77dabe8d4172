/// <summary>
/// Normal and None share 0, so converting zero to text may give either name.
/// </summary>
public enum EShift
{
	Normal = 0,
	None = 0,
	Light = 1,
	Dark = 2
}
