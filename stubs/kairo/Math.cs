// Stand-in for the maker's framework: its math helpers (kairo.unity.m3d4.util3d.FastMath and
// kairo.unity.math.KairoMath). Angles are in degrees.
using System;

namespace kairo.unity.m3d4.util3d {

	public static class FastMath {
		public static float Sqrt(float v) {
			return MathF.Sqrt(v);
		}

		/// <summary>Sine of an angle in degrees (reduced mod 360 first, so multiples of 90 come out
		/// close to exact).</summary>
		public static float Sin(float degrees) {
			return (float)Math.Sin(Reduce(degrees) * Math.PI / 180.0);
		}

		private static double Reduce(float degrees) {
			return degrees % 360.0;
		}
	}
}

namespace kairo.unity.math {

	public static class KairoMath {
		/// <summary>The direction of (dx, dy) in degrees, 0 &lt;= angle &lt; 360, counter-clockwise
		/// with y pointing UP: (1,0) is 0, (0,1) is 90, (-1,0) is 180, (0,-1) is 270; (0,0) is 0.
		/// Screen code (y down) passes -dy, as FieldForm's radar does.</summary>
		public static float VecToAngle(int dx, int dy) {
			if (dx == 0 && dy == 0) {
				return 0f;
			}
			double a = Math.Atan2(dy, dx) * 180.0 / Math.PI;
			if (a < 0) {
				a += 360.0;
			}
			float r = (float)a;
			if (r >= 360f) {
				r = 0f;
			}
			return r;
		}
	}
}
