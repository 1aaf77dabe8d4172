using UnityEngine;

/// <summary>
/// Renders the game at its native resolution and scales it up by a whole number to the screen
/// through a second camera. UpdateSecondCam must run again after the screen size changed.
/// </summary>
public class PixelCamera2D : MonoBehaviour
{
	public int NativeWidth = 480;
	public int NativeHeight = 270;

	public int Scale { get; private set; } = 1;

	void Start()
	{
		UpdateSecondCam();
	}

	public void UpdateSecondCam()
	{
		Scale = Mathf.Max(1, Mathf.Min(Screen.width / NativeWidth, Screen.height / NativeHeight));
	}
}
