/*
 * Sets the Disabled flag of the Interactable on the assigned object, or on the script owner when
 * none is assigned, to the Disable field, then finishes immediately.
 */
using UnityEngine;

public class DisableInteractableAction : ScriptAction {

   public GameObject Interactable = null;
   public bool Disable = true;

   public override void StartNode(ScriptImpulse impulse)
   {
      Debug.Log("InteractableAction Disable: " + Disable);
      if (Interactable != null)
      {
         Interactable.GetComponent<Interactable>().Disabled = Disable;
      }
      else
      {
         ScriptOwner.GetComponent<Interactable>().Disabled = Disable;
      }

      Finish();
   }
}
