using UnityEngine;

public class SetDirectionAction : ScriptAction {

   public enum EHorizontalDirection { Right, Left };
	public GameObject Target = null;
   public EHorizontalDirection Direction = EHorizontalDirection.Right;

	protected float distanceTravelled = 0f;

	public override void StartNode(ScriptImpulse impulse)
	{
      GameObject o = GetTarget(Target);

      // Right maps to +1 and Left to -1, matching the sign used as the x scale.
      int dir = ((Direction == EHorizontalDirection.Right) ? +1 : -1);

      PlayerController player = o.GetComponent<PlayerController>();
      PlayerFollower follower = o.GetComponent<PlayerFollower>();

      // The player and the follower each have their own SetDirection; other objects have their x
      // scale set directly.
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
         o.transform.localScale = Utils.VectorChangeX(o.transform.localScale, dir);
         NPC npc = o.GetComponent<NPC>();
         // An NPC's follower is turned along with it.
         if (npc != null && npc.FollowerInstance != null)
         {
            npc.FollowerInstance.SetDirection(dir);
         }
      }
       
		Finish();
	}
}
