/*
 * Moves the player's follower to a forced spot in front of the player, behind the player or at a
 * socket, or clears any forced position. Any exploring the follower is doing is cancelled first.
 * The node then holds the cinematic for a little over 0.2 s before it finishes.
 */
using UnityEngine;

public class PositionFollowerAction : ScriptAction {
 

   public enum PositioningType { InFrontOfPlayer, BehindPlayer, AtSocket, Clear };
   public PositioningType Type = PositioningType.InFrontOfPlayer;

   public GameObject Socket = null;

   public bool FaceAwayFromPlayer = false;

   public int Direction = 1;

   public override void StartNode(ScriptImpulse impulse)
   {
      PlayerController.Instance.Follower.CancelExploreAction();
      StartCinematic();

      if (Type == PositioningType.InFrontOfPlayer)
      {
         // In front means 32 units along the player's Direction, with the follower facing back
         // toward the player unless FaceAwayFromPlayer is set. For example, player Direction 1
         // gives +32 and facing -1.
         int offsetDirection = (FaceAwayFromPlayer ? -1 : 1) * -PlayerController.Instance.Direction;
         PositionFollower(PlayerController.Instance.transform.position + PlayerController.Instance.Direction * Vector3.right * 32f, offsetDirection);
      }
      else if (Type == PositioningType.BehindPlayer)
      {
         // Behind mirrors this: 32 units opposite Direction, facing along Direction toward the
         // player unless FaceAwayFromPlayer flips it.
         int offsetDirection = (FaceAwayFromPlayer ? -1 : 1) * PlayerController.Instance.Direction;
         PositionFollower(PlayerController.Instance.transform.position - PlayerController.Instance.Direction * Vector3.right * 32f, offsetDirection);
      }
      else if (Type == PositioningType.AtSocket)
      {
         // At a socket the follower takes the Direction field as its facing; Socket has to be
         // assigned for this type.
         PositionFollower(Socket.transform.position, Direction);
      }
      else
      {
         PlayerController.Instance.Follower.ClearForcedPosition();
      }
      
      // Reset so each run waits the full delay.
      timer = 0f;
   }

   protected float timer = 0f;

   private void PositionFollower(Vector3 targetPos, int direction)
   {
      PlayerController.Instance.Follower.ForcePosition(targetPos, direction);
   }

   public override void Update()
   {
      timer += Time.deltaTime;

      if (timer > 0.2f)
      {
         Finish();
      }
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }

   
}
