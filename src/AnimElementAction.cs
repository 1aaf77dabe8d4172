/*
 * Plays an animation element prefab at a target's position plus Offset, and holds the cinematic
 * until the played instance reads as null.
 */
using UnityEngine;

public class AnimElementAction : ScriptAction {

   public GameObject Anim = null;
   public GameObject Target = null;
   public Vector3 Offset = Vector3.zero;
   public bool Flip = false;

   protected AnimElement instance = null;

   public override void StartNode(ScriptImpulse impulse)
   {
      GameObject target = GetTarget(Target);
      // The element is mirrored when the target's x scale is exactly -1 XOR Flip is set, so Flip
      // inverts whichever way the target faces.
      instance = AnimElement.PlayAnimElement(Anim, target.transform.position + Offset, ((target.transform.localScale.x == -1f) ^ Flip), false);

      StartCinematic();
   }

   public override void Update()
   {
      // Checked every frame; the action ends on the first frame the instance reads as null.
      if (instance == null)
      {
         instance = null;
         Finish();
      }
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }
}
