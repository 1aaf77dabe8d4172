/*
 * Compares the player's inventory quantity of the Item prefab's BaseItem against CompareValue.
 */
using UnityEngine;

[System.Serializable]
public class ItemCondition : ArithmeticCondition
{
    public GameObject Item;

    public ItemCondition() { }

    protected override bool EvaluateCondition()
    {
        return EvaluateOperation(PlayerController.Instance.Inventory.GetItemQuantity(Item.GetComponent<BaseItem>()));
    }
}
