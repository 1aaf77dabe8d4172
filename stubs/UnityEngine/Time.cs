// Stand-in for the game engine's Time (UnityEngine): frame time, scaled by timeScale, advanced by EnginePlayer.Frame.
namespace UnityEngine
{
	public static class Time
	{
		static double scaledTime, levelTime;
		static float scale = 1f;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get { return (float)scaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)levelTime; } }

		// 0 pauses scaled time.
		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * scale;
			scaledTime += deltaTime;
			levelTime += deltaTime;
		}

		internal static void LevelLoaded() { levelTime = 0; }

		internal static void Reset()
		{
			scaledTime = levelTime = 0;
			deltaTime = unscaledDeltaTime = 0f;
			scale = 1f;
		}
	}
}
