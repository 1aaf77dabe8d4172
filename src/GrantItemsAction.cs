/*
 * Adds Quantity of an item to the player inventory, shows the received-item popup and refreshes
 * the minimap keys; the node finishes only when that popup closes.
 */
using UnityEngine;

[System.Serializable]
public class GrantItemsAction : ScriptAction
{
   public GameObject Item;
   public int Quantity = 1;

   public override void StartNode(ScriptImpulse impulse)
   {
      BaseItem abstractItem = Item.GetComponent<BaseItem>();
      // When Item has no BaseItem, nothing is granted and no popup opens, so OnPopupClosed, the
      // only place that calls Finish, does not run.
      if (abstractItem != null)
      {
         PlayerController.Instance.Inventory.AddItem(abstractItem, Quantity, 0);

         PopupController.Instance.ShowReceiveItem(Item.GetComponent<BaseItem>(), Quantity, false, OnPopupClosed);

         UIController.Instance.Minimap.UpdateKeys();
      }
   }

   protected void OnPopupClosed()
   {
      Finish();
   }
}
