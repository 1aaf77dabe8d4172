/// <summary>
/// Target of an action: a single Monster or a MonsterList.
/// </summary>
public interface ITargetable
{
}
