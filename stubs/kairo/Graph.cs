// Stand-in for the maker's framework (kairo.unity.graph.Graph): easing between two values.
// Mode codes (chosen here, since only the callers' literals are known):
//   0 (LINEAR)             straight line.
//   1..100                 ease-in: m% quadratic blended with (100-m)% linear (80 = strong).
//   -1..-100               ease-out: the mirror of the above (-80 = strong deceleration).
//   ACCEL3 = 1000          cubic ease-in   (p^3).
//   DEACCEL3 = -1000       cubic ease-out  (1 - (1-p)^3).
using System;

namespace kairo.unity.graph {

	public static class Graph {
		public const int LINEAR = 0;
		public const int ACCEL3 = 1000;
		public const int DEACCEL3 = -1000;

		/// <summary>The value from `from` to `to` as t runs 0..total (t is clamped to that range;
		/// total &lt;= 0 gives to), shaped by mode, rounded to the nearest int.</summary>
		public static int Easing(int from, int to, int total, int t, int mode) {
			if (total <= 0 || t >= total) {
				return to;
			}
			if (t <= 0) {
				return from;
			}
			double f = Curve((double)t / total, mode);
			double v = from + ((double)to - from) * f;
			return (int)Math.Round(v, MidpointRounding.AwayFromZero);
		}

		/// <summary>The same in float, with no rounding.</summary>
		public static float Easing(float from, float to, float total, int t, float mode) {
			if (total <= 0f || t >= total) {
				return to;
			}
			if (t <= 0) {
				return from;
			}
			double f = Curve(t / (double)total, mode);
			return (float)(from + ((double)to - from) * f);
		}

		/// <summary>Maps progress p in [0,1] to [0,1] by mode (see the file header).</summary>
		private static double Curve(double p, double mode) {
			if (mode == ACCEL3) {
				return p * p * p;
			}
			if (mode == DEACCEL3) {
				double q = 1 - p;
				return 1 - q * q * q;
			}
			double m = mode / 100.0;
			if (m >= 0) {
				return (1 - m) * p + m * p * p;
			}
			double a = -m;
			double r = 1 - p;
			return (1 - a) * p + a * (1 - r * r);
		}
	}
}
