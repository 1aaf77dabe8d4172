using UnityEngine;

/// <summary>
/// One lightning bolt from a start to an end point. Nothing is drawn here, so only its start
/// position is kept. It destroys itself after Duration; AnimElementLightning keeps spawning new
/// ones while it plays.
/// </summary>
public class LightningRay : MonoBehaviour
{
	public float Duration = 0.1f;

	protected float timer;

	public void Init(Vector3 start, Vector3 end, float arc)
	{
		timer = 0f;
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
