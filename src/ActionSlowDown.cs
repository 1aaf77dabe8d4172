/*
 * Once Delay seconds of scaled time pass, multiplies the global time scale by TimeScale, then
 * restores the previous scale and disables itself.
 */
using UnityEngine;

public class ActionSlowDown : ActionModifier 
{
	public float Delay;
	public float Duration = 0.25f;
	public float TimeScale = 0.1f;

	protected float scaleBeforeSlowdown;
	protected bool isSlowedDown;
	protected float dTimeAcc;

	void Start()
	{
	}

	void Update()
	{
		dTimeAcc += Time.deltaTime;

		if (!isSlowedDown)
		{
			if (dTimeAcc >= Delay)
			{
				SlowDown();
			}
		}
		else
		{
			// Scaled time runs slower here, so Duration*TimeScale scaled seconds last about
			// Duration at the prior rate: 0.25 * 0.1 = 0.025, about 0.25 s when the prior scale
			// was 1.
			if (dTimeAcc >= Delay + Duration * TimeScale)
			{
				FastenUp();
			}
		}
	}

	void SlowDown()
	{
		scaleBeforeSlowdown = Time.timeScale;
		Time.timeScale = TimeScale * scaleBeforeSlowdown;
		isSlowedDown = true;
	}

	void FastenUp()
	{
		Time.timeScale = scaleBeforeSlowdown;
		enabled = false;
	}
}
