using UnityEngine;

/// <summary>
/// Blur on the camera that starts at full strength and fades out over the given duration, e.g.
/// when a combat starts.
/// </summary>
public class CameraBlurTween : MonoBehaviour
{
	public float MaxBlur = 1f;

	public float CurrentBlur { get; private set; }

	private float duration;
	private float timePassed;

	public void StartBlur(float duration)
	{
		this.duration = duration;
		timePassed = 0f;
		CurrentBlur = MaxBlur;
	}

	void Update()
	{
		if (CurrentBlur <= 0f)
		{
			return;
		}
		timePassed += Time.deltaTime;
		CurrentBlur = duration > 0f ? MaxBlur * (1f - Mathf.Clamp01(timePassed / duration)) : 0f;
	}
}
