// Stand-in for the game engine's Random (UnityEngine): a seedable random source.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random source = new System.Random();

		public static void InitState(int seed) { source = new System.Random(seed); }

		// In [0, 1], both ends included.
		public static float value { get { return (float)(source.Next(0, 16777217) / 16777216.0); } }

		// Max excluded (max returned when max <= min).
		public static int Range(int min, int max) { return max > min ? source.Next(min, max) : min; }

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
