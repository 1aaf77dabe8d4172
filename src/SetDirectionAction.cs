/*
 * Turns a target to face right or left and finishes immediately, handing the turn to the player or
 * follower controller when the target has one. Any other object has its x scale set to +1 or -1,
 * and an NPC with a follower instance turns that follower too.
 */
using UnityEngine;

public class SetDirectionAction : ScriptAction {

   public enum EHorizontalDirection { Right, Left };
	public GameObject Target = null;
   public EHorizontalDirection Direction = EHorizontalDirection.Right;

	protected float distanceTravelled = 0f;

	public override void StartNode(ScriptImpulse impulse)
	{
      GameObject target = GetTarget(Target);

      int dir = ((Direction == EHorizontalDirection.Right) ? +1 : -1);

      PlayerController player = target.GetComponent<PlayerController>();
      PlayerFollower follower = target.GetComponent<PlayerFollower>();

      if (player != null)
      {
         player.SetDirection(dir);
      }
      else if (follower != null)
      {
         follower.SetDirection(dir);
      }
      else
      {
         // Plain objects face by scale x, so Right writes 1 and Left writes -1.
         target.transform.localScale = Utils.VectorChangeX(target.transform.localScale, dir);
         NPC npc = target.GetComponent<NPC>();
         if (npc != null && npc.FollowerInstance != null)
         {
            npc.FollowerInstance.SetDirection(dir);
         }
      }
       
		Finish();
	}
}
