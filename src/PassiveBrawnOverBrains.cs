using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sorcery received by the owner is turned into Might; BuffManager.AddBuff does the swap.
/// </summary>
public class PassiveBrawnOverBrains : PassiveSkill
{
    public override List<BuffManager.BuffType> GetOverlayBuffs()
    {
        return new List<BuffManager.BuffType> { BuffManager.BuffType.Sorcery, BuffManager.BuffType.Might };
    }
}
