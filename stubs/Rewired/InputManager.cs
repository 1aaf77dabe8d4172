// Stand-in for Rewired's InputManager component (Rewired): the object that holds the input setup in a scene. The setup itself
// (actions and the default keyboard map) is built into ReInput here, so the component carries nothing.
using UnityEngine;

namespace Rewired
{
	public class InputManager : MonoBehaviour
	{
	}
}
