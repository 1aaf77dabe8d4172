/*
 * Consumable that raises a monster by one level, allowed only below MaxLevel.
 */
using UnityEngine;

public class LevelBadge : Consumable
{
    #region Public 
    public int MaxLevel = 10;
    #endregion

    #region Override
    public override bool CanBeUsedOnMonster(Monster monster)
    {
        return monster.Level < MaxLevel;
    }

    public override void Use(Monster monster)
    {
        // Adds exactly the experience the monster still needs for its next level.
        monster.AddExp(monster.ExpNeeded);
    }
    #endregion
}
