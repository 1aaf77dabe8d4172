/*
 * After Delay seconds, starts one color tween on the sibling AnimElement's Target monster. With no
 * target nothing tweens, but the start is still marked done, so it never retries.
 */
using UnityEngine;

public class AnimElementColorTarget : MonoBehaviour
{
	public Color StartColor = Color.gray;
	public Color EndColor = Color.white;
	public ColorTween.Type Type = ColorTween.Type.PulseOnce;
	public float Duration = 1;
	public float Delay = 0;

	bool didStart;

	void Update()
	{
		Delay -= Time.deltaTime;

		if (Delay <= 0 && !didStart)
		{
			StartTween();
		}
	}

	void StartTween()
	{
		Monster monster = GetComponent<AnimElement>().Target;
		if (monster != null)
		{
			ColorTween.StartTween(monster.gameObject, StartColor, EndColor, Duration, Type, 0, false, 0, false);
		}

		didStart = true;
	}
}
