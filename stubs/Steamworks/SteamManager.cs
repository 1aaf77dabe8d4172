// Stand-in for the Steamworks SteamManager component (global namespace): it would start the Steam API when added; with no Steam
// client here it never initialises, so Initialized stays false and callers take their fall-back.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get { return false; } }
}
