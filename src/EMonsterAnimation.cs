/// <summary>
/// The monster animation clips, by their clip names.
/// </summary>
public enum EMonsterAnimation
{
	Idle,
	StartWalk,
	Walk,
	Jump,
	StartFalling,
	Falling,
	Attack,
	AttackSpecial,
	Hit
}
