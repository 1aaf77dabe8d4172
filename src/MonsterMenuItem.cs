using UnityEngine;

/// <summary>
/// A menu entry that shows one monster, such as a party summary or a reserve portrait; the
/// monster list handles both through this base.
/// </summary>
public abstract class MonsterMenuItem : MonoBehaviour
{
	/// <summary>
	/// Shows the monster, or hides the entry for null. With switchWithPrevious the monster also
	/// takes the party slot this entry showed before.
	/// </summary>
	public abstract void SetMonster(Monster monster, int direction, bool switchWithPrevious = false);

	public abstract Monster GetMonster();

	/// <summary>
	/// Marks the entry as the first pick of a swap.
	/// </summary>
	public abstract void SetPreselected(bool preselected);
}
