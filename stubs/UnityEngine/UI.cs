// Stand-in for the game engine's UI namespace (UnityEngine.UI): three game files import it but use none of its types, so it holds only the base of UI visuals.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
	}
}
