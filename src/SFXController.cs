/*
 * Plays sound effects through one shared AudioSource and limits how often a clip repeats. A pitch
 * other than 1 is played on an extra AudioSource kept per pitch value. A clip played again within
 * 0.05 s of its last play is dropped. The static Instance is resolved through GameController.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXController : MonoBehaviour {
	[SerializeField] AudioSource source;

	// Sound Effect Files
	public AudioClip SFXMenuNavigate;
	public AudioClip SFXMenuConfirm;
	public AudioClip SFXMenuCancel;
	
	public AudioClip SFXMonsterTurn;
	public AudioClip SFXMonsterHit;
	public AudioClip SFXMonsterHitCritical;
	public AudioClip SFXMonsterDying;
	
	public AudioClip SFXBuffApply;
	public AudioClip SFXDebuffApply;
	public AudioClip SFXHealApply;
	
	public AudioClip SFXLanding;
	public AudioClip SFXRecoverMana;
	
	public AudioClip SFXEggBreaks;
	public AudioClip SFXEvolve;
	public AudioClip SFXBuySell;
	
	public AudioClip SFXStartCombat;
	
	public AudioClip SFXDodge;
	
	// Internal
	Dictionary<int, float> lastPlayedTimes = new Dictionary<int, float>();
	
	/// <summary>
	/// Pitch keys are exact floats, so two pitches that differ only slightly each get their own
	/// AudioSource, and that source is never removed.
	/// </summary>
	Dictionary<float, AudioSource> PitchedSources = new Dictionary<float, AudioSource>();

	public AudioSource Source
	{
		get { return source; }
	}
	
	public static SFXController Instance {
		get { return GameController.Instance.SFX; }
	}

	// Play a sound effect
	public void PlaySFX(AudioClip clip, float volume = 1.0f, float pitch = 1.0f) {
		// Check time
		if (!lastPlayedTimes.ContainsKey(clip.GetInstanceID()) || (lastPlayedTimes[clip.GetInstanceID()] + 0.05f < Time.time)) {
			// Reaching here means the clip was never played or was last played more than 0.05 s
			// ago. A null clip would throw at the instance ID lookup above.
			AudioSource source = this.source;
			// Pitch 1 always uses the shared source. Any other pitch reuses or creates the source
			// kept for that exact value.
			if (pitch != 1.0f) {
				if (PitchedSources.ContainsKey(pitch)) {
					// Cashed pitches
					source = PitchedSources[pitch];
				}
				else {
					// New pitches
					source = gameObject.AddComponent<AudioSource>();
					PitchedSources.Add(pitch, source);
				}
			}
			// Assigning the pitch also keeps the shared source at 1 when the default is used.
			source.pitch = pitch;
			source.PlayOneShot(clip, volume);
			// The time is recorded only for clips that actually play, so a suppressed repeat does
			// not extend the 0.05 s window.
			lastPlayedTimes[clip.GetInstanceID()] = Time.time;
		}
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
