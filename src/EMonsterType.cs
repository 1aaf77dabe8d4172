/// <summary>
/// Declares a single member, Any, at the default value 0.
/// </summary>
public enum EMonsterType
{
	Any
}
