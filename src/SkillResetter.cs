/*
 * Consumable that resets all of a monster's skills through its skill manager.
 */
using UnityEngine;

public class SkillResetter : Consumable
{
    public override void Use(Monster monster)
    {
        monster.SkillManager.ResetSkills();
    }
}
