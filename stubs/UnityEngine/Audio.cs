// Stand-in for the game engine's audio (UnityEngine, UnityEngine.Audio): sources, clips and mixers that keep their state; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }

		AudioClip() { frequency = 44100; }

		// A clip of lengthSamples samples; 0 samples makes a clip without an end.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.frequency = frequency;
			return clip;
		}
	}

	// The play position runs with the game clock (times pitch) from the moment playback starts.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;

		bool running;
		bool paused;
		float startedAt;
		int startSamples;

		int Position()
		{
			if (!running || clip == null)
			{
				return startSamples;
			}
			long pos = startSamples + (long)((Time.time - startedAt) * pitch * clip.frequency);
			if (clip.samples > 0 && pos >= clip.samples)
			{
				if (!loop)
				{
					return clip.samples;
				}
				pos %= clip.samples;
			}
			return (int)pos;
		}

		public int timeSamples
		{
			get { return Position(); }
			set
			{
				startSamples = value < 0 ? 0 : value;
				startedAt = Time.time;
			}
		}

		public bool isPlaying
		{
			get { return running && clip != null && (loop || clip.samples == 0 || Position() < clip.samples); }
		}

		public void Play()
		{
			if (clip != null && clip.samples > 0 && startSamples >= clip.samples)
			{
				startSamples = 0;
			}
			startedAt = Time.time;
			running = true;
			paused = false;
		}

		public void Stop()
		{
			running = false;
			paused = false;
			startSamples = 0;
		}

		public void Pause()
		{
			if (running)
			{
				startSamples = Position();
				running = false;
				paused = true;
			}
		}

		public void UnPause()
		{
			if (paused)
			{
				startedAt = Time.time;
				running = true;
				paused = false;
			}
		}

		// One-shots mix over the source's clip and leave its state alone.
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return parameters.TryGetValue(name, out value);
		}
	}

	public class AudioMixerSnapshot : Object
	{
	}
}
