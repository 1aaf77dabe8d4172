/*
 * Tells the player controller to show the tooltip for the configured input button, then finishes
 * at once.
 */
using UnityEngine;


public class ButtonTooltipAction : ScriptAction
{
   public EInputType InputType = EInputType.XBOX_A;

   protected AnimElement instance = null;

   public override void StartNode(ScriptImpulse impulse)
   {
      PlayerController.Instance.SetButtonTooltip(InputType);
      Finish();
   }
}
