// Stand-in for the Unity engine: Random (a seeded generator; EngineHost.Reset reseeds it with a fixed seed).
namespace UnityEngine
{
	public sealed class Random
	{
		/// <summary>
		/// Unity seeds its generator differently on each run. This stub always starts from this
		/// fixed seed, so every run draws the same numbers, and a given seed does not repeat
		/// Unity's sequence.
		/// </summary>
		internal const int kDefaultSeed = 12345;
		static int s_Seed = kDefaultSeed;
		static System.Random s_Random = new System.Random(kDefaultSeed);

		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Random = new System.Random(value);
			}
		}

		internal static void ResetGenerator()
		{
			seed = kDefaultSeed;
		}

		// 0.0 to 1.0, both inclusive.
		public static float value
		{
			get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min inclusive, max exclusive; returns min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return (int)(min + (long)(s_Random.NextDouble() * ((long)max - min)));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					float x = Range(-1f, 1f);
					float y = Range(-1f, 1f);
					if (x * x + y * y <= 1f)
					{
						return new Vector2(x, y);
					}
				}
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					float x = Range(-1f, 1f);
					float y = Range(-1f, 1f);
					float z = Range(-1f, 1f);
					if (x * x + y * y + z * z <= 1f)
					{
						return new Vector3(x, y, z);
					}
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					float m = v.magnitude;
					if (m > 1e-4f)
					{
						return v / m;
					}
				}
			}
		}

		public static Quaternion rotation
		{
			get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
		}
	}
}
