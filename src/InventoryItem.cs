/*
 * Pairs a base item with a quantity and a variation for display in menu lists. It offers typed
 * views of the item for each item kind.
 */
using System;
using UnityEngine;

[Serializable]
public class InventoryItem : IMenuListDisplayable
{

    public BaseItem Item
    {
        get;
        set;
    }

    public int Quantity
    {
        get;
        set;
    }

    public int Variation
    {
        get;
        set;
    }

    /// <summary>
    /// These typed views return null when the item is not of that type.
    /// </summary>
    public Equipment Equipment
    {
        get { return Item as Equipment; }
    }

    public UniqueItem Unique
    {
        get { return Item as UniqueItem; }
    }

    public Egg Egg
    {
        get { return Item as Egg; }
    }

    public CombatConsumable CombatConsumable
    {
        get { return Item as CombatConsumable; }
    }

    public Consumable Consumable
    {
        get { return Item as Consumable; }
    }

    public Food Food
    {
        get { return Item as Food; }
    }

    public Catalyst Catalyst
    {
        get { return Item as Catalyst; }
    }

    public string GetName()
    {
        return Item.GetName();
    }

    public string GetIcon()
    {
        // Only eggs use the variation: 1 adds "_light" and any other nonzero value adds "_dark",
        // while 0 or non-eggs keep the plain icon.
        if (Variation != 0 && Item is Egg)
        {
            return Item.GetIcon() + (Variation == 1 ? "_light" : "_dark");
        }
        return Item.GetIcon();
    }

    public string GetInfoText()
    {
        // Shows the quantity as "x" and the number, for example "x3".
        return "x" + Quantity;
    }

    public string GetIconInfo()
    {
        return string.Empty;
    }
}
