// Stand-in for the game engine's 2D colliders (UnityEngine): shapes that Physics2D queries answer from, as axis-aligned boxes.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		// The centre is the offset carried into the world (a negative scale mirrors it); the size is scaled without sign.
		internal bool GetWorldBox(out Vector2 min, out Vector2 max)
		{
			Vector3 s = transform.lossyScale;
			Vector2 c = transform.TransformPoint(offset);
			Vector2 half = new Vector2(Mathf.Abs(size.x * s.x) / 2f, Mathf.Abs(size.y * s.y) / 2f);
			min = c - half;
			max = c + half;
			return true;
		}
	}
}
