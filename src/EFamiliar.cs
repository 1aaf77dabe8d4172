/// <summary>
/// None is 0, so an unset field of this type holds no familiar.
/// </summary>
public enum EFamiliar
{
	None = 0,
	Wolf = 1,
	Fae = 2
}
