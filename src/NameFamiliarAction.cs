/*
 * Opens the name entry menu filled in with the familiar's localized predefined name. On
 * confirmation it gives the chosen name to both the familiar and the follower's NPC, then
 * finishes.
 */
using UnityEngine;

public class NameFamiliarAction : ScriptAction {

	public override void StartNode(ScriptImpulse impulse)
   {
      StartCinematic();
      UIController.Instance.NameMenu.Open("Name your familiar", 
         Utils.LocalizeString(PlayerController.Instance.Monsters.Familiar.GetComponent<MonsterFamiliar>().PredefinedName), ConfirmName);
   }

   protected void ConfirmName(string name)
   {
      PlayerController.Instance.Monsters.Familiar.Name = name;
      PlayerController.Instance.Follower.GetComponent<NPC>().NameOverride = name;
      Finish();
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }
}
