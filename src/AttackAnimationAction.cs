/*
 * Plays a short lunge for a target: it tweens 8 units along its facing with a jump arc, a flash
 * effect fires at 0.3 s when the lunge ends, and the node finishes at 1 s. Two timers on the
 * target drive the later steps, and FinishNode ends the cinematic started here.
 */
using UnityEngine;

public class AttackAnimationAction : ScriptAction {

   public GameObject Target = null;

   public override void StartNode(ScriptImpulse impulse)
   {
      GameObject target = GetTarget(Target);
      // Facing comes from localScale.x, so a target with x scale -1 lunges 8 units left and one
      // with 1 lunges right.
      PositionTween tween = PositionTween.StartTween(target, target.transform.position, target.transform.position + target.transform.localScale.x * 8f * Vector3.right, 0.3f, PositionTween.Type.Linear, 0f);
      tween.JumpOffset = 5f;

      Timer.StartTimer(target, 0.3f, StartActionEffect, false);
      Timer.StartTimer(target, 1f, EndEffect, false);

      StartCinematic();
   }

   protected void StartActionEffect()
   {
      GameObject target = GetTarget(Target);

      // The effect component is added on first use and reused on later lunges.
      ActionStartEffect ase = target.GetComponent<ActionStartEffect>();
      
      if(ase == null)
      {
         ase = target.AddComponent<ActionStartEffect>();
      }

      ase.StartAction();

      ColorTween.StartTween(target, Color.gray, Color.white, 0.6f, ColorTween.Type.PulseOnce, 0.1f);
   }

   protected void EndEffect()
   {
      Finish();
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }
}
