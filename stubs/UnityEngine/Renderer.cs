// Stand-in for the game engine's Renderer and MeshRenderer (UnityEngine): draws nothing here, keeps whether it would draw.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MeshRenderer : Renderer
	{
	}
}
