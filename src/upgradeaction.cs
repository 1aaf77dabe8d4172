/*
 * Opens the upgrade menu and finishes immediately without waiting for it to close.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeAction : ScriptAction
{
   public override void StartNode(ScriptImpulse impulse)
   {
      UIController.Instance.UpgradeMenu.Open();
      Finish();
   }
}
