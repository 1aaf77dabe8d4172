/*
 * Serializable record of display settings: screen mode, resolution width and height, and refresh
 * rate.
 */
using UnityEngine;

[System.Serializable]
public class VideoOptionsSaveGameData
{
	public int ScreenMode;
	public int ResolutionWidth;
	public int ResolutionHeight;
	public int ResolutionRefreshRate;
}
