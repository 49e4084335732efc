// Stand-in for UnityEngine.Random: a seedable System.Random underneath.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		static int lastSeed;
		/// <summary>
		/// The same seed gives System.Random's draws here, not Unity's sequence.
		/// </summary>
		public static int seed { get => lastSeed; set { lastSeed = value; rng = new System.Random(value); } }
		// [0, 1], both ends included
		public static float value => (float)(rng.Next(0x1000001) / (double)0x1000000);
		// min included, max excluded (returns min when they are equal; counts down when max < min)
		public static int Range(int min, int max)
		{
			if (max > min) return min + rng.Next(max - min);
			if (max < min) return max + 1 + rng.Next(min - max);
			return min;
		}
		// both ends included
		public static float Range(float min, float max) => min + (max - min) * value;
		public static Vector2 insideUnitCircle
		{
			get { double a = rng.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a))); }
		}
		public static Vector3 onUnitSphere
		{
			get { double z = rng.NextDouble() * 2 - 1, a = rng.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(1 - z * z);
				return new Vector3((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)), (float)z); }
		}
		public static Vector3 insideUnitSphere => onUnitSphere * (float)System.Math.Cbrt(rng.NextDouble());
	}
}
