// Stand-in for the Java class library (java.lang) that the ported code was written against.
// Only the members the game's files call are here; each does the real work its Java original did.
using System;
using System.Text;

namespace java.lang {

	/// <summary>java.lang.Integer: an int boxed in a class, equal by value.</summary>
	public class JInteger {
		private readonly int value_;

		public JInteger(int value) {
			value_ = value;
		}

		public int IntValue() {
			return value_;
		}

		/// <summary>Parses a decimal int (surrounding white space is trimmed; one leading '-' or '+'
		/// allowed). Bad text or a value out of range throws FormatException, like Java's
		/// NumberFormatException.</summary>
		public static int ParseInt(string s) {
			long v = NumberParser.Parse(s, int.MinValue, int.MaxValue);
			return (int)v;
		}

		public override string ToString() {
			return value_.ToString();
		}

		public override bool Equals(object obj) {
			JInteger other = obj as JInteger;
			return other != null && other.value_ == value_;
		}

		public override int GetHashCode() {
			return value_;
		}
	}

	/// <summary>java.lang.Long: only the parser is used.</summary>
	public static class JLong {
		/// <summary>Parses a decimal long like JInteger.ParseInt does an int.</summary>
		public static long ParseLong(string s) {
			return NumberParser.Parse(s, long.MinValue, long.MaxValue);
		}
	}

	/// <summary>Shared decimal parser for JInteger and JLong.</summary>
	internal static class NumberParser {
		internal static long Parse(string s, long min, long max) {
			if (s == null) {
				throw new FormatException("null");
			}
			string t = s.Trim();
			int i = 0;
			bool neg = false;
			if (t.Length > 0 && (t[0] == '-' || t[0] == '+')) {
				neg = t[0] == '-';
				i = 1;
			}
			if (i >= t.Length) {
				throw new FormatException("For input string: \"" + s + "\"");
			}
			// Accumulate as a negative number so that long.MinValue fits.
			long acc = 0;
			long limit = neg ? min : -max;
			for (; i < t.Length; i++) {
				char c = t[i];
				if (c < '0' || c > '9') {
					throw new FormatException("For input string: \"" + s + "\"");
				}
				int d = c - '0';
				if (acc < limit / 10) {
					throw new FormatException("Value out of range: \"" + s + "\"");
				}
				acc *= 10;
				if (acc < limit + d) {
					throw new FormatException("Value out of range: \"" + s + "\"");
				}
				acc -= d;
			}
			return neg ? acc : -acc;
		}
	}

	/// <summary>java.lang.String: the constructor from bytes and valueOf.</summary>
	public static class JString {
		/// <summary>Decodes UTF-8 bytes into text.</summary>
		public static string New(byte[] bytes) {
			if (bytes == null) {
				throw new ArgumentNullException("bytes");
			}
			return Encoding.UTF8.GetString(bytes);
		}

		public static string ValueOf(long v) {
			return v.ToString();
		}

		public static string ValueOf(int v) {
			return v.ToString();
		}
	}

	/// <summary>java.lang.System: the clock and array copy.</summary>
	public static class JSystem {
		/// <summary>Milliseconds since the Unix epoch (UTC).</summary>
		public static long CurrentTimeMillis() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>Copies len bytes; overlapping ranges in one array copy as if through a buffer,
		/// like Java. Bad ranges throw.</summary>
		public static void Arraycopy(byte[] src, int srcPos, byte[] dst, int dstPos, int len) {
			Array.Copy(src, srcPos, dst, dstPos, len);
		}

		/// <summary>The same for arrays of any element type.</summary>
		public static void Arraycopy(Array src, int srcPos, Array dst, int dstPos, int len) {
			Array.Copy(src, srcPos, dst, dstPos, len);
		}
	}

	/// <summary>java.lang.Runnable.</summary>
	public interface JRunnable {
		void Run();
	}

	/// <summary>java.lang.Thread over a background System.Threading.Thread.</summary>
	public class JThread {
		private readonly JRunnable runnable_;
		private System.Threading.Thread thread_;

		public JThread(JRunnable r) {
			runnable_ = r;
		}

		/// <summary>Runs r.Run() on a new background thread (it does not keep the process alive).</summary>
		public void Start() {
			if (thread_ != null) {
				throw new InvalidOperationException("thread already started");
			}
			JRunnable r = runnable_;
			thread_ = new System.Threading.Thread(() => {
				if (r != null) {
					r.Run();
				}
			});
			thread_.IsBackground = true;
			thread_.Start();
		}

		public static void Sleep(int ms) {
			System.Threading.Thread.Sleep(ms);
		}
	}

	/// <summary>java.lang.Math: abs. Like Java, Abs(int.MinValue) is int.MinValue (no exception).</summary>
	public static class JMath {
		public static int Abs(int v) {
			return v < 0 ? unchecked(-v) : v;
		}

		public static float Abs(float v) {
			return MathF.Abs(v);
		}
	}


	/// <summary>Java-style array allocation.</summary>
	public static class JTool {
		/// <summary>Allocates the jagged array type T the way Java's new X[d0][d1]... does: every
		/// level named in dims is allocated, deeper levels stay null. MakeArray&lt;int[][][]&gt;(n, 0)
		/// gives n empty int[0][] rows; MakeArray&lt;string[][]&gt;(n, 16) gives n rows of 16 nulls.</summary>
		public static T MakeArray<T>(params int[] dims) {
			if (dims == null || dims.Length == 0) {
				throw new ArgumentException("at least one dimension is needed");
			}
			Type t = typeof(T);
			Type e = t;
			for (int i = 0; i < dims.Length; i++) {
				if (!e.IsArray || e.GetArrayRank() != 1) {
					throw new ArgumentException(t + " has fewer than " + dims.Length + " jagged levels");
				}
				e = e.GetElementType();
			}
			return (T)(object)Make(t, dims, 0);
		}

		private static Array Make(Type arrayType, int[] dims, int level) {
			Type elem = arrayType.GetElementType();
			Array a = Array.CreateInstance(elem, dims[level]);
			if (level + 1 < dims.Length) {
				for (int i = 0; i < a.Length; i++) {
					a.SetValue(Make(elem, dims, level + 1), i);
				}
			}
			return a;
		}
	}

	/// <summary>String helpers with Java semantics.</summary>
	public static class StringEx {
		/// <summary>The length of s; 0 for null.</summary>
		public static int Length(string s) {
			return s == null ? 0 : s.Length;
		}

		/// <summary>Java's substring(begin, end): the chars begin..end-1. Throws
		/// ArgumentOutOfRangeException unless 0 &lt;= begin &lt;= end &lt;= length.</summary>
		public static string SubstringJ(this string s, int begin, int end) {
			if (begin < 0 || end > s.Length || begin > end) {
				throw new ArgumentOutOfRangeException("begin", "begin " + begin + ", end " + end + ", length " + s.Length);
			}
			return s.Substring(begin, end - begin);
		}
	}
}
