// Stand-in for 2D Toolkit's camera (tk2dCamera): the area it shows at zoom 1 (its native resolution, in world units) and its zoom.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 480;
	public int nativeResolutionHeight = 270;
	[SerializeField] float zoomFactor = 1f;

	// Above 1 zooms in.
	public float ZoomFactor { get { return zoomFactor; } }

	// The shown area at zoom 1, centred on the camera.
	public Rect ScreenExtents
	{
		get { return new Rect(-nativeResolutionWidth / 2f, -nativeResolutionHeight / 2f, nativeResolutionWidth, nativeResolutionHeight); }
	}
}
