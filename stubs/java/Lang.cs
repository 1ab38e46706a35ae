// Stand-in for the Java class library (java.lang) that the ported code was written against, and
// the port's own helpers beside it (JTool, StringEx). Only the members the game's files call are
// here; each does the real work its Java original did.
using System;
using System.Globalization;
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
		/// allowed). Bad text throws FormatException, like Java's NumberFormatException; a value
		/// out of range throws OverflowException.</summary>
		public static int ParseInt(string s) {
			return int.Parse(s.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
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
			return long.Parse(s.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>java.lang.String: the constructor from bytes and valueOf.</summary>
	public static class JString {
		/// <summary>Decodes UTF-8 bytes into text.</summary>
		public static string New(byte[] bytes) {
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>An int converts to long, so this serves ints too.</summary>
		public static string ValueOf(long v) {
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


	/// <summary>The port's helper: Java-style array allocation.</summary>
	public static class JTool {
		/// <summary>Allocates the jagged array type T the way Java's new X[d0][d1]... does: every
		/// level named in dims is allocated, deeper levels stay null. MakeArray&lt;int[][][]&gt;(n, 0)
		/// gives n empty int[0][] rows; MakeArray&lt;string[][]&gt;(n, 16) gives n rows of 16 nulls.</summary>
		public static T MakeArray<T>(params int[] dims) {
			return (T)(object)Make(typeof(T), dims, 0);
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

	/// <summary>The port's helper: string functions with Java semantics.</summary>
	public static class StringEx {
		/// <summary>The length of s; 0 for null.</summary>
		public static int Length(string s) {
			return s == null ? 0 : s.Length;
		}

		/// <summary>Java's substring(begin, end): the chars begin..end-1.</summary>
		public static string SubstringJ(this string s, int begin, int end) {
			return s.Substring(begin, end - begin);
		}
	}
}
