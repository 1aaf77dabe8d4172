/// <summary>
/// Explicit values keep each id fixed if names are reordered or added.
/// </summary>
public enum EUniqueItemId
{
	WarmUnderwear = 0,
	DoubleJumpBoots = 1
}
