// Stand-in for UnityEngine.Random: one global generator. Its whole state is the int `seed`, so reading the seed,
// setting another and setting the first back continues the first sequence (Card.CalculateFinalDamage relies on it).
namespace UnityEngine
{
	public static class Random
	{
		static int s_state = System.Environment.TickCount | 1;

		public static int seed
		{
			get { return s_state; }
			set { s_state = value; }
		}

		// xorshift32 on the state; a zero state is moved off zero first.
		static uint Next()
		{
			uint v = (uint)s_state;
			if (v == 0) v = 0x9E3779B9u;
			v ^= v << 13;
			v ^= v >> 17;
			v ^= v << 5;
			s_state = (int)v;
			return v;
		}

		// in [0, 1], both ends included
		public static float value { get { return (Next() >> 8) / (float)((1 << 24) - 1); } }

		// in [min, max], both ends included
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// in [min, max), max excluded; min when the range is empty
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return (int)(min + (long)(Next() % (ulong)((long)max - min)));
		}
	}
}
