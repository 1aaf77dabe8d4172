// Stand-in for the game engine's ParticleSystem (UnityEngine): play state and main settings over the game clock; nothing is drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// A view of the system's main settings: setting a member through a copy changes the system, as in the engine.
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public float duration
			{
				get { return system.duration; }
				set { system.duration = value; }
			}

			public bool loop
			{
				get { return system.loop; }
				set { system.loop = value; }
			}
		}

		float duration = 5f;
		bool loop = true;
		bool playing;
		bool paused;
		float elapsed;
		float resumedAt;

		public MainModule main { get { return new MainModule(this); } }

		float Elapsed()
		{
			return playing && !paused ? elapsed + (Time.time - resumedAt) : elapsed;
		}

		bool Running()
		{
			return loop || Elapsed() < duration;
		}

		void Awake()
		{
			Play();
		}

		public void Play()
		{
			if (paused)
			{
				paused = false;
				resumedAt = Time.time;
				return;
			}
			if (!playing || !Running())
			{
				playing = true;
				elapsed = 0f;
				resumedAt = Time.time;
			}
		}

		public void Pause()
		{
			if (playing && !paused)
			{
				elapsed = Elapsed();
				paused = true;
			}
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			elapsed = 0f;
		}

		public void Clear()
		{
		}

		// Alive while it plays (or is paused) and, unless it loops, its duration has not run out.
		public bool IsAlive()
		{
			return playing && Running();
		}
	}
}
