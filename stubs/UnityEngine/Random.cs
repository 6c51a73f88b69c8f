// Stand-in for UnityEngine.Random: a seedable random generator.
namespace UnityEngine
{
	public static partial class Random
	{
		static System.Random s_random = new System.Random();

		public static void InitState(int seed) { s_random = new System.Random(seed); }

		/// <summary>
		/// Always below 1 here, unlike Unity, whose value can be exactly 1.
		/// </summary>
		public static float value { get { return (float)s_random.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = s_random.NextDouble() * 2.0 * System.Math.PI, r = System.Math.Sqrt(s_random.NextDouble());
				return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
			}
		}
	}
}
