// Stand-in for the game engine's 2D colliders (UnityEngine): shapes that Physics2D queries answer from, as axis-aligned boxes.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;

		// The world box of the shape (rotation ignored), or false when it has none.
		internal virtual bool GetWorldBox(out Vector2 min, out Vector2 max)
		{
			min = max = Vector2.zero;
			return false;
		}

		public Bounds bounds
		{
			get
			{
				Vector2 min, max;
				if (!GetWorldBox(out min, out max))
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				return new Bounds(new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z), max - min);
			}
		}

		public bool OverlapPoint(Vector2 point)
		{
			Vector2 min, max;
			return GetWorldBox(out min, out max) && point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		// The centre is the offset carried into the world (a negative scale mirrors it); the size is scaled without sign.
		internal override bool GetWorldBox(out Vector2 min, out Vector2 max)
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
