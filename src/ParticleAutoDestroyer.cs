using UnityEngine;

/// <summary>
/// Destroys its object once every particle system on it and its children has finished.
/// </summary>
public class ParticleAutoDestroyer : MonoBehaviour
{
	private ParticleSystem[] particleSystems;

	void Start()
	{
		particleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	void Update()
	{
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			if (particleSystem != null && particleSystem.IsAlive())
			{
				return;
			}
		}
		Destroy(gameObject);
	}
}
