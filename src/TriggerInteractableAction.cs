/*
 * Interacts with another interactable and waits for the script impulse that the interaction
 * starts, if its script owner has one. Without such an impulse it finishes at once; otherwise
 * Update finishes once that impulse reports finished.
 */
using UnityEngine;

public class TriggerInteractableAction : ScriptAction
{
   public Interactable interactable;

   protected ScriptImpulse triggeredImpulse;

   public override void StartNode(ScriptImpulse impulse)
   {
      if (interactable != null)
      {
         interactable.Interact();
         ScriptOwner scriptOwner = interactable.GetComponent<ScriptOwner>();
         if (scriptOwner != null && scriptOwner.InteractTriggeredImpulse != null)
         {
            triggeredImpulse = scriptOwner.InteractTriggeredImpulse;
         }
         else
         {
            Finish();
         }
      }
   }

   public override void Update()
   {
      // With triggeredImpulse null, for example when no interactable was ever assigned, this
      // finishes on the first update.
      if(triggeredImpulse == null || triggeredImpulse.IsFinished())
      {
         Finish();
      }
   }
}
