using UnityEngine;

/// <summary>
/// Blur on the camera that would start at full strength and fade out over the given duration, e.g.
/// when a combat starts; nothing is rendered here, so nothing is kept.
/// </summary>
public class CameraBlurTween : MonoBehaviour
{
	public void StartBlur(float duration)
	{
	}
}
