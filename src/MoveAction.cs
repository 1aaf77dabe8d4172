/*
 * Moves a target by the Translate vector at Speed units per second. It either jumps there at once
 * when Teleport is set or walks there frame by frame with a walk clip. Walking targets snap onto
 * the ground each frame unless IsFlying, and the walk ends once the distance covered exceeds the
 * length of Translate, switching to idle and optionally turning around. The cinematic is held only
 * when IsCinematic is set, and StartNode and FinishNode both check that flag.
 */
using UnityEngine;

public class MoveAction : ScriptAction {

   public GameObject Target = null;
   public float Speed = 150f;
   public Vector3 Translate = Vector3.zero;
   public bool TurnAtTheEnd = false;
   public bool Teleport = false;
   public bool IsFlying = false;

   protected float distanceTravelled = 0f;

   public bool IsCinematic = true;

   public override void StartNode(ScriptImpulse impulse)
   {
      if (Teleport)
      {
         GetTarget(Target).transform.position = (GetTarget(Target).transform.position + Translate);

         if(TurnAtTheEnd)
         {
            // Teleport sets facing from the sign of Translate.x, reversed when TurnAtTheEnd;
            // Mathf.Sign of 0 is 1, so a purely vertical teleport faces right.
            GetTarget(Target).transform.localScale = new Vector3(-Mathf.Sign(Translate.x), 1f, 1f);
         }
         else
         {
            GetTarget(Target).transform.localScale = new Vector3(Mathf.Sign(Translate.x), 1f, 1f);
         }
         
         Finish();
         return;
      }

      if(IsCinematic)
      {
         StartCinematic();
      }      

      tk2dSpriteAnimator anim = GetTarget(Target).GetComponent<tk2dSpriteAnimator>();
      if (anim != null && anim.GetClipByName("walk") != null)
      {
         anim.Play("walk");
      }

      // Facing is left unchanged for a purely vertical walk.
      if (Translate.x != 0f)
      {
         GetTarget(Target).transform.localScale = new Vector3(Mathf.Sign(Translate.x), 1f, 1f);
      }

      distanceTravelled = 0f;
   }

   public override void Update()
   {
      // Distance for this frame; at Speed 150 and 1/60 s that is 2.5 units.
      float speed = Time.deltaTime * Speed;

      distanceTravelled += speed;

      // Steps along the normalized direction, so Speed and not the size of Translate sets the
      // pace; a zero Translate does not move the target.
      Vector3 newTargetPosition = GetTarget(Target).transform.position + Translate.normalized * speed;

      if (!IsFlying)
      {
         RaycastHit2D rh = Utils.CheckForGround(newTargetPosition);
         if (rh.collider != null)
         {
            newTargetPosition.x = rh.point.x;
            // Snaps to the ground hit point and lifts the target by half its untrimmed sprite
            // height, rounded to a whole unit.
            newTargetPosition.y = rh.point.y + Mathf.RoundToInt(GetTarget(Target).GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.y/2f);
         }
      }
     

      GetTarget(Target).transform.position = newTargetPosition;


      // The target moves before this check, so it ends past the goal: Translate (100,0) at about
      // 2.5 per frame finishes on roughly the 41st frame, about 102.5 units in.
      if (distanceTravelled > Translate.magnitude)
      {
         tk2dSpriteAnimator anim = GetTarget(Target).GetComponent<tk2dSpriteAnimator>();
         if (anim != null) 
         {
            anim.Play("idle");
         }

         if(TurnAtTheEnd)
         {
            // The walking turn flips the current facing instead of deriving it from Translate.
            GetTarget(Target).transform.localScale = new Vector3(-GetTarget(Target).transform.localScale.x, 1f, 1f);
         }

         Finish();
      }
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      if (IsCinematic)
      {
         EndCinematic();
      }
   }
}
