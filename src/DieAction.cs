/*
 * Plays a monster death. On start it plays a hit clip if there is one, tweens the color from gray,
 * plays the dying sound and stops child particles. Update then waits 0.25 s and wipes the sprite
 * away from the top over one more second while a dying particle effect follows the clip edge. When
 * the wipe completes, the target is made transparent and deactivated, and the node finishes and
 * ends the cinematic.
 */
using UnityEngine;

public class DieAction : ScriptAction {

   public GameObject Target = null;

   protected GameObject dyingParticle = null;
   protected float dTimeAcc = 0f;

   public override void StartNode(ScriptImpulse impulse)
   {
      // Reset on each start so a reused node times the death again from zero.
      dTimeAcc = 0f;

      GameObject target = GetTarget(Target);

      tk2dSpriteAnimator anim = target.GetComponent<tk2dSpriteAnimator>();
      if (anim != null && anim.GetClipByName("hit") != null)
      {
         anim.Play("hit");
      }

      ColorTween.StartTween(target, Color.gray, Color.white, 0.25f, ColorTween.Type.Linear, 0f);

      SFXController.Instance.PlaySFX(SFXController.Instance.SFXMonsterDying, 0.75f, 1f);
      ParticleSystem[] particles = target.GetComponentsInChildren<ParticleSystem>();
      foreach (ParticleSystem particle in particles)
      {
         particle.Stop();
      }

      StartCinematic();
   }

   public override void Update()
   {
      dTimeAcc += Time.deltaTime;

      if (dTimeAcc > 0.25f)
      {
         GameObject target = GetTarget(Target);

         tk2dClippedSprite clippedSprite = target.GetComponent<tk2dClippedSprite>();

         // Spawned on the first frame past the delay and kept in the field, so later frames only
         // move it.
         if (dyingParticle == null)
         {
            dyingParticle = Instantiate(Prefabs.Instance.MonsterDyingEffectNormal);
            dyingParticle.AddComponent<ParticleAutoDestroyer>();            
         }

         
         // Wipe progress from 0 to 1 over the second after the delay; at dTimeAcc 0.75 the value
         // is 0.5.
         float value = Mathf.Clamp01(dTimeAcc - 0.25f);

         // Lowering the top clip edge from 1 to 0 hides the sprite from the top down.
         clippedSprite.clipTopRight = new Vector2(1f, 1f - value);
         
         Vector3 particlePos = target.transform.position;
         // Keeps the particle on the clip edge: value 0 puts it extents.y above the target's
         // position, 0.5 at it, 1 at extents.y below; z is set 0.1 lower than the target's.
         particlePos.y += (1f - value * 2f) * clippedSprite.GetBounds().extents.y;
         particlePos.z -= 0.1f;
         dyingParticle.transform.position = particlePos;

         if (value >= 1f)
         {
            clippedSprite.clipTopRight = Vector2.one;
            clippedSprite.color = new Color(1f, 1f, 1f, 0f);
            target.gameObject.SetActive(false);
            // Clearing the field lets the next run spawn a fresh effect; the spawned one carries
            // an auto destroyer.
            dyingParticle = null;
            Finish();
         }
         
      }
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }
}
