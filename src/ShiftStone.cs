/*
 * Limits which monsters each stone can target by their shift. A ShiftStone needs a monster in the
 * Normal shift, while a SwitchStone or ClearStone needs one outside it.
 */
using UnityEngine;

public class ShiftStone : Consumable
{
    public enum EStoneType
    {
        ShiftStone,
        SwitchStone,
        ClearStone
    }

    public EStoneType StoneType;

    public override bool CanBeUsedOnMonster(Monster monster)
    {
        if(StoneType == EStoneType.ShiftStone)
             return monster.Shift == EShift.Normal;
        return monster.Shift != EShift.Normal;
    }

    public override void Use(Monster monster)
    {
        
    }
}
