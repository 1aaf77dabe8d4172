// Stand-in for the game engine's 2D physics queries (UnityEngine): answered from the enabled BoxCollider2Ds of active objects, as axis-aligned boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		const int AllLayers = -1;

		struct Box
		{
			public Collider2D collider;
			public Vector2 min;
			public Vector2 max;
		}

		static List<Box> Boxes(int layerMask)
		{
			List<Box> boxes = new List<Box>();
			foreach (BoxCollider2D c in Object.FindObjectsOfType<BoxCollider2D>())
			{
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				Box b;
				b.collider = c;
				if (c.GetWorldBox(out b.min, out b.max))
				{
					boxes.Add(b);
				}
			}
			return boxes;
		}

		// The nearest box the ray enters within distance; a ray that starts inside a box hits it at once (distance 0, the normal
		// against the ray), as the engine's queries that start in colliders do by default.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
		{
			RaycastHit2D best = new RaycastHit2D();
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero || distance < 0f)
			{
				return best;
			}
			float bestT = float.PositiveInfinity;
			foreach (Box b in Boxes(layerMask))
			{
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				Vector2 normal = Vector2.zero;
				bool miss = false;
				for (int axis = 0; axis < 2 && !miss; axis++)
				{
					float o = origin[axis], d = dir[axis], lo = b.min[axis], hi = b.max[axis];
					if (d == 0f)
					{
						miss = o < lo || o > hi;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > enter)
					{
						enter = t1;
						normal = Vector2.zero;
						normal[axis] = d > 0f ? -1f : 1f;
					}
					exit = Math.Min(exit, t2);
				}
				if (enter < 0f && exit > 0f)
				{
					enter = 0f;
					normal = -dir;
				}
				if (miss || enter < 0f || enter > exit || enter > distance || enter >= bestT)
				{
					continue;
				}
				bestT = enter;
				best.collider = b.collider;
				best.distance = enter;
				best.point = origin + dir * enter;
				best.normal = normal;
			}
			return best;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = AllLayers)
		{
			Collider2D[] all = OverlapPointAll(point, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = AllLayers)
		{
			return OverlapArea(point, point, layerMask);
		}

		// The angle is not applied: boxes are tested axis-aligned.
		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = AllLayers)
		{
			Vector2 half = new Vector2(Mathf.Abs(size.x) / 2f, Mathf.Abs(size.y) / 2f);
			return OverlapArea(point - half, point + half, layerMask);
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Box b in Boxes(layerMask))
			{
				Vector2 nearest = new Vector2(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y));
				if ((nearest - point).sqrMagnitude <= radius * radius)
				{
					found.Add(b.collider);
				}
			}
			return found.ToArray();
		}

		// Boxes that touch or overlap the area between min and max.
		static Collider2D[] OverlapArea(Vector2 min, Vector2 max, int layerMask)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Box b in Boxes(layerMask))
			{
				if (b.min.x <= max.x && b.max.x >= min.x && b.min.y <= max.y && b.max.y >= min.y)
				{
					found.Add(b.collider);
				}
			}
			return found.ToArray();
		}
	}
}
