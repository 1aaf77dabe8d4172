/// <summary>
/// Easing of a movement over time; None moves linearly.
/// </summary>
public enum EMovementType
{
	None = 0,
	Linear = 1,
	Accelerated = 2,
	Decelerated = 3
}
