/*
 * Walks the player sideways by Translate units by forcing its movement direction, and releases
 * control once the player is that far from its start x. On arrival the player and follower play
 * idle, the player flips if TurnAtTheEnd is set, and FinishNode ends the cinematic started with
 * the walk.
 */
using UnityEngine;

public class MovePlayerAction : ScriptAction {
 
   public float Translate = 0f;
   public bool TurnAtTheEnd = false;

   protected float startPosX = 0f;

   public override void StartNode(ScriptImpulse impulse)
   {
      StartCinematic();
      startPosX = PlayerController.Instance.transform.position.x;
      // Sign of 0 is 1, so a zero Translate forces movement to the right until Update stops it on
      // its first call, since any distance is at least 0.
      PlayerController.Instance.ForceMovementDirection = (int)Mathf.Sign(Translate);
      PlayerController.Instance.IsForceMovement = true;

      PlayerController.Instance.Follower.CancelExploreAction();
   }

   public override void Update()
   {
      // Compares absolute distances, so either direction works: Translate -64 ends once the player
      // is 64 or more units from the start.
      if (Mathf.Abs(PlayerController.Instance.transform.position.x - startPosX) >= Mathf.Abs(Translate))
      {
         PlayerController.Instance.ForceMovementDirection = 0;
         PlayerController.Instance.IsForceMovement = false;
         PlayerController.Instance.Animator.Play("idle");
         PlayerController.Instance.Follower.Animator.Play("idle");
         
         Finish();

         if (TurnAtTheEnd)
         {
            PlayerController.Instance.Flip();            
         }
      }
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }
}
