/*
 * Opens the monster army screen for the script owner's NPC and finishes at once.
 */
using UnityEngine;


[System.Serializable]
public class MonsterArmyAction : ScriptAction
{
   public override void StartNode(ScriptImpulse impulse)
   {
      NPC npc = ScriptOwner.GetComponent<NPC>();
      UIController.Instance.MonsterArmy.Open(npc);
      Finish();
   }
}
