// Stand-in for the engine's Random (UnityEngine), written for this project's callers.
namespace UnityEngine
{
	// A xorshift128 generator seeded from the host's seed setting, so runs repeat exactly.
	public sealed class Random
	{
		static uint s_X, s_Y, s_Z, s_W;

		static Random()
		{
			HostSeed(0);
		}

		// The host's seed setting.
		internal static void HostSeed(int seed)
		{
			s_X = (uint)seed;
			s_Y = s_X * 1812433253u + 1u;
			s_Z = s_Y * 1812433253u + 1u;
			s_W = s_Z * 1812433253u + 1u;
		}

		static uint NextUInt()
		{
			uint t = s_X ^ (s_X << 11);
			s_X = s_Y;
			s_Y = s_Z;
			s_Z = s_W;
			s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
			return s_W;
		}

		// 0 to 1, both included.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFF) / 8388607f; }
		}

		// min to max, both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded (min when they are equal).
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (min < max)
			{
				return min + (int)(NextUInt() % (uint)(max - min));
			}
			return min - (int)(NextUInt() % (uint)(min - max));
		}

	}
}
