/*
 * Shows or hides a target, by default the script owner, either at once or by fading its color over
 * FadeTime while playing or stopping its child particles. Fading holds the cinematic, and Update
 * finishes once the timer passes FadeTime. When hiding, a separate timer deactivates the object at
 * the end of the fade.
 */
using UnityEngine;

public class SetVisibleAction : ScriptAction {
 
	public GameObject Target = null;
	public bool SetVisible = true;
   public float FadeTime = 0f;

   private float timer = 0f;


	public override void StartNode (ScriptImpulse impulse)
	{
      if (FadeTime > 0f)
      {
         timer = 0f;
         StartCinematic();
         if (SetVisible)
         {
            // Activated before the tween so the fade-in starts on an active object, from
            // transparent gray.
            GetTarget().SetActive(true);
            ColorTween.StartTween(GetTarget(), GameDefines.GrayZeroA, GameDefines.Gray, FadeTime, ColorTween.Type.Linear, 0f);
         }
         else
         {
            ColorTween.StartTween(GetTarget(), GameDefines.Gray, GameDefines.GrayZeroA, FadeTime, ColorTween.Type.Linear, 0f);
            // Deactivation waits FadeTime so the fade-out stays visible.
            Timer.StartTimer(GetTarget(), FadeTime, TargetDisappear);
         }

         ParticleSystem[] particles = GetTarget().GetComponentsInChildren<ParticleSystem>();
         foreach (ParticleSystem particle in particles)
         {
            if (SetVisible)
            {
               particle.Play();
            }
            else
            {
               particle.Stop();
            }
         }
      }
      else
      {
         GetTarget().SetActive(SetVisible);
         Finish();
      }
	}

   private void TargetDisappear()
   {
      GetTarget().SetActive(false);
   }

   public override void Update()
   {
      // Without a fade, StartNode has already finished, so Update does nothing.
      if (FadeTime > 0f)
      {
         timer += Time.deltaTime;
         if (timer > FadeTime)
         {
            Finish();
         }
      }
   }

   public override void FinishNode(ScriptImpulse impulse)
   {
      EndCinematic();
   }

   protected GameObject GetTarget()
   {
      // Falls back to the script owner's object when Target is unassigned.
      return Target != null ? Target : ScriptOwner.gameObject;
   }
}
