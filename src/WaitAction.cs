/*
 * Waits Duration seconds of game time before finishing, and holds a cinematic during the wait only
 * when Cinematic is set.
 */
using UnityEngine;

public class WaitAction : ScriptAction {

	public float Duration = 1f;

	protected float startTime = 0f;

   public bool Cinematic = true;

	public override void StartNode(ScriptImpulse impulse)
	{
		startTime = Time.time;
      if (Cinematic)
      {
         StartCinematic();
      }
	}

	public override void Update ()
	{
		// Time.time is scaled time, so the wait stretches when the time scale is lowered.
		if(Time.time >= startTime + Duration)
		{
			Finish();
		}
	}

	public override void FinishNode(ScriptImpulse impulse)
	{
      if (Cinematic)
      {
         EndCinematic();
      }
	}
}
