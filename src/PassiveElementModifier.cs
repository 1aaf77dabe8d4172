using UnityEngine;

/// <summary>
/// A weakness (Modifier above 0) or resistance (0 or below) to an element or a damage type;
/// Modifier is added to the damage multiplier, so 0.5 takes 50% more and -0.5 50% less.
/// </summary>
public class PassiveElementModifier : PassiveSkill
{
    public EElement Element;
    public float Modifier;

    public override float GetElementalModifier(Monster monster, EElement element, EElement type)
    {
        if (Element == element || Element == type)
        {
            return Modifier;
        }
        return 0f;
    }
}
