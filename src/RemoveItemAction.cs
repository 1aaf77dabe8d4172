/*
 * Removes Quantity of an item from the player inventory and refreshes the minimap keys, then
 * finishes immediately; an Item without a BaseItem changes nothing but still finishes.
 */
using UnityEngine;

[System.Serializable]
public class RemoveItemAction : ScriptAction
{
   public GameObject Item;
   public int Quantity = 1;

   public override void StartNode(ScriptImpulse impulse)
   {
      BaseItem abstractItem = Item.GetComponent<BaseItem>();
      if (abstractItem != null)
      {
         PlayerController.Instance.Inventory.RemoveItem(abstractItem, Quantity, 0);
         UIController.Instance.Minimap.UpdateKeys();
      }

      Finish();
   }
}
