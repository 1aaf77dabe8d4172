using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each Chill stack on an enemy below max mana deals water damage at its upkeep, more the less
/// mana it has; BuffManager queues and deals it.
/// </summary>
public class PassiveCongeal : PassiveSkill
{
    public override List<BuffManager.DebuffType> GetOverlayDebuffs()
    {
        return new List<BuffManager.DebuffType> { BuffManager.DebuffType.Chill };
    }
}
