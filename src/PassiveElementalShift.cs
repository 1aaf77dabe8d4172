using UnityEngine;

/// <summary>
/// The owner takes on the element of its last damaging action: it resists that element and is
/// weak to the opposite one (Fire and Water, Wind and Earth).
/// </summary>
public class PassiveElementalShift : PassiveSkill
{
    public float Resistance = 0.5f;
    public float Weakness = 0.5f;

    public override void OnActionFinished(Monster monster, BaseAction action)
    {
        ActionDamage actionDamage = action != null ? action.GetComponent<ActionDamage>() : null;
        // Only the four elements shift; other attacks keep the current element.
        if (actionDamage != null && GetOppositeElement(actionDamage.Element) != EElement.None)
        {
            monster.LastUsedActionElement = actionDamage.Element;
        }
    }

    public override float GetElementalModifier(Monster monster, EElement element, EElement type)
    {
        EElement shiftElement = monster.LastUsedActionElement;
        // Neutral until the first elemental action in a combat.
        if (shiftElement == EElement.Neutral)
        {
            return 0f;
        }
        if (element == shiftElement)
        {
            return -Resistance;
        }
        if (element == GetOppositeElement(shiftElement))
        {
            return Weakness;
        }
        return 0f;
    }

    protected static EElement GetOppositeElement(EElement element)
    {
        switch (element)
        {
            case EElement.Fire:
                return EElement.Water;
            case EElement.Water:
                return EElement.Fire;
            case EElement.Wind:
                return EElement.Earth;
            case EElement.Earth:
                return EElement.Wind;
        }
        return EElement.None;
    }
}
