using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One lightning bolt from a start to an end point, bent upwards by the arc height at its middle
/// and jagged in between. It destroys itself after Duration; AnimElementLightning keeps spawning
/// new ones while it plays.
/// </summary>
public class LightningRay : MonoBehaviour
{
	public int Segments = 8;
	public float Jaggedness = 6f;
	public float Duration = 0.1f;

	public Vector3 StartPosition { get; protected set; }
	public Vector3 EndPosition { get; protected set; }
	public float Arc { get; protected set; }

	/// <summary>
	/// The corners of the bolt in world space, from start to end.
	/// </summary>
	public List<Vector3> Points { get; protected set; }

	protected float timer;

	public void Init(Vector3 start, Vector3 end, float arc)
	{
		StartPosition = start;
		EndPosition = end;
		Arc = arc;
		timer = 0f;

		Points = new List<Vector3>();
		for (int i = 0; i <= Segments; i++)
		{
			float progress = (float)i / Segments;
			Vector3 point = Vector3.Lerp(start, end, progress);
			// Same parabola as a projectile's curve: 0 at both ends, the full arc at the middle.
			point.y += arc * (1 - Mathf.Pow(progress * 2 - 1, 2));
			// The two ends stay on their points; only the corners in between jitter.
			if (i > 0 && i < Segments)
			{
				point.x += Random.Range(-Jaggedness, Jaggedness);
				point.y += Random.Range(-Jaggedness, Jaggedness);
			}
			Points.Add(point);
		}

		transform.position = start;
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (timer >= Duration)
		{
			Destroy(gameObject);
		}
	}
}
