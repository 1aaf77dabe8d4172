/*
 * Extends BaseSkill with two public values, an integer Mana and a float Duration.
 */
using UnityEngine;
using System.ComponentModel.Design;

public class AbstractAction : BaseSkill
{
    public int Mana;
    public float Duration;
}
