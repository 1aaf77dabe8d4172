/// <summary>
/// A block summoned into the map by an explore ability. It presses ground switches like the
/// player does, and the ability removes it again in RemoveRemainings.
/// </summary>
public class SummonedObstacle : Obstacle
{
}
