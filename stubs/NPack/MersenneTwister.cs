// Stand-in for NPack.MersenneTwister: the MT19937 pseudo-random generator (Matsumoto and Nishimura).
namespace NPack
{
	public class MersenneTwister
	{
		const int N = 624;
		const int M = 397;
		const uint MATRIX_A = 0x9908b0dfU;
		const uint UPPER_MASK = 0x80000000U;
		const uint LOWER_MASK = 0x7fffffffU;

		readonly uint[] mt = new uint[N];
		int mti = N + 1;

		public MersenneTwister(int seed)
		{
			Init((uint)seed);
		}

		public MersenneTwister() : this(System.Environment.TickCount)
		{
		}

		void Init(uint s)
		{
			mt[0] = s;
			for (mti = 1; mti < N; mti++)
			{
				mt[mti] = 1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
			}
		}

		/// <summary>The next 32-bit output of MT19937.</summary>
		public uint NextUInt32()
		{
			uint y;
			if (mti >= N)
			{
				int kk;
				for (kk = 0; kk < N - M; kk++)
				{
					y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
					mt[kk] = mt[kk + M] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
				}
				for (; kk < N - 1; kk++)
				{
					y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
					mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
				}
				y = (mt[N - 1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
				mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
				mti = 0;
			}
			y = mt[mti++];
			y ^= y >> 11;
			y ^= (y << 7) & 0x9d2c5680U;
			y ^= (y << 15) & 0xefc60000U;
			y ^= y >> 18;
			return y;
		}

		/// <summary>A double in [0, 1), from one 32-bit output.</summary>
		public double NextDouble()
		{
			return NextUInt32() * (1.0 / 4294967296.0);
		}
	}
}
