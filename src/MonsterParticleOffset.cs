using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-animation offset table; Offsets is indexed by the number after the '/' in the frame's sprite
/// name, not by frame position.
/// </summary>
[Serializable]
public class ParticleOffsetData
{
	public EMonsterAnimation Animation;
	public GameObject ParticleSystem;
	public List<Vector3> Offsets;
}

/// <summary>
/// Allows for custom placements of monster particles for specific monster animations/frames.
/// The prefab has a list of ParticleOffsetsData, one for each Animation.
/// For each animation, give a ParticleSystem and a list of Offsets for each image.
/// If a Particle System is not explicitly given in the list, it will be reset to the prefab values.
/// The Particle System name must match the name of the GameObject containing it.
/// <seealso cref="Monster.OnAnimationFrameUpdated"/>
/// </summary>
public class MonsterParticleOffset : MonoBehaviour
{
	protected struct OriginalParticleOffset
	{
		public string particleName;
		public Vector3 Offset;
	}

	public List<ParticleOffsetData> OffsetData;

	protected List<OriginalParticleOffset> originalOffsets = new List<OriginalParticleOffset>();

	private void Awake()
	{
		// Only top-level systems are recorded; nested sub-systems move with their parent and keep
		// their own local position.
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		foreach(var particle in particles)
		{
			if (particle.transform.parent.GetComponent<ParticleSystem>() == null)
			{
				OriginalParticleOffset newOffset;
				newOffset.particleName = particle.name;
				newOffset.Offset = particle.transform.localPosition;
				originalOffsets.Add(newOffset);
			}
		}
	}

	private void LateUpdate()
	{
		// Runs in LateUpdate so the offset matches the frame the animator settled on this frame.
		UpdateParticleOffset(GetComponent<Monster>().Animator, GetComponent<Monster>().ParticleEffects);
	}

	public void UpdateParticleOffset(tk2dSpriteAnimator animator, List<ParticleSystem> particles)
	{
		foreach(var particle in particles)
		{
			bool resetParticlePosition = false;
			foreach (var data in OffsetData)
			{
				if (data.ParticleSystem.name == particle.name)
				{
					// CurrentFrame can fall outside the clip (e.g. at clip end), so it is clamped
					// to a valid frame index.
					tk2dSpriteAnimationFrame baseFrame = animator.CurrentClip.GetFrame(Mathf.Clamp(animator.CurrentFrame, 0, animator.CurrentClip.frames.Length - 1));
					tk2dSpriteDefinition def = baseFrame.spriteCollection.spriteDefinitions[baseFrame.spriteId];
					// Sprite names must look like "walk/3", giving 3; a name without a digit
					// suffix makes int.Parse throw.
					int index = int.Parse(def.name.Substring(def.name.IndexOf('/') + 1));
					// Frames past the end of Offsets fall back to the original position rather
					// than keeping a stale offset.
					if (index < data.Offsets.Count)
					{
						particle.transform.localPosition = GetOriginalOffset(particle) + data.Offsets[index];
					}
					else
					{
						particle.transform.localPosition = GetOriginalOffset(particle);
					}
					resetParticlePosition = true;
					break;
				}
			}
			// Particles with no entry in OffsetData are put back to their recorded position every
			// frame.
			if (!resetParticlePosition)
			{
				particle.transform.localPosition = GetOriginalOffset(particle);
			}
		}
	}

	private Vector3 GetOriginalOffset(ParticleSystem particle)
	{
		// Before Awake has recorded anything, the current child position is used; an unknown name
		// yields zero.
		if (originalOffsets.Count == 0)
		{
			ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
			foreach (var monsterParticle in particles)
			{
				if (monsterParticle.name == particle.name)
				{
					return monsterParticle.transform.localPosition;
				}
			}
		}
		else
		{
			foreach (var offset in originalOffsets)
			{
				if (offset.particleName == particle.name)
				{
					return offset.Offset;
				}
			}
		}
		return Vector3.zero;
	}
}
