/// <summary>
/// Declares only None, at 0, the default of any field of this type.
/// </summary>
public enum InteractableType
{
	None = 0
}
