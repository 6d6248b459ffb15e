// Stand-in for UnityEngine.Random: one seeded generator; Range(int, int) excludes the top,
// Range(float, float) includes it.
namespace UnityEngine
{
	public static partial class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		public static int Range(int min, int max) { return min >= max ? min : rng.Next(min, max); }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>From 0 to 1, both included.</summary>
		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }
	}
}
