using UnityEngine;

/// <summary>
/// Would scale the game up to the screen through a second camera after the screen size changed;
/// nothing is rendered here, so there is nothing to update.
/// </summary>
public class PixelCamera2D : MonoBehaviour
{
	public void UpdateSecondCam()
	{
	}
}
