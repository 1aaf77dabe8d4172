/*
 * Opens the duel challenge of the script owner's DuelChallengeNPC component and finishes without
 * waiting for it.
 */
using UnityEngine;

[System.Serializable]
public class DuelChallengeAction : ScriptAction
{
   public override void StartNode(ScriptImpulse impulse)
   {
      DuelChallengeNPC duelChallengeNPC = impulse.ScriptOwner.GetComponent<DuelChallengeNPC>();
      duelChallengeNPC.Open();

      Finish();
   }
}
