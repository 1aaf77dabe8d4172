/*
 * Wraps a list of monsters so a group can be passed as an ITargetable.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterList : ITargetable
{
    public MonsterList(List<Monster> monsters)
    {
        Monsters = monsters;
    }

    public List<Monster> Monsters { get; set; }
}
