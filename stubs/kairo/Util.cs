// Stand-in for the maker's framework (kairo.unity.util): string, bit, array and log helpers.
// Only the members the game's files call are here; each does real work.
using System;
using System.Text;

namespace kairo.unity.util {

	/// <summary>String helpers. Partial: LoadStringArray lives in another file.</summary>
	public static partial class StringUtil {
		/// <summary>Splits s at every sep. Empty fields are kept ("a,,b" gives 3, "a," gives 2),
		/// text without sep gives one element and "" gives one empty element.</summary>
		public static string[] Split(string s, string sep) {
			if (s == null) {
				throw new ArgumentNullException("s");
			}
			if (string.IsNullOrEmpty(sep)) {
				return new string[] { s };
			}
			return s.Split(sep, StringSplitOptions.None);
		}

		/// <summary>Fills the slots &lt;0&gt;, &lt;1&gt;, ... of template with the TAB-separated fields of
		/// args, in one pass (inserted text is not scanned again). Slots without a field stay as
		/// they are.</summary>
		public static string Replace(string template, string args) {
			if (template == null) {
				return null;
			}
			string[] fields = args == null ? new string[0] : args.Split('\t');
			StringBuilder sb = new StringBuilder(template.Length + (args == null ? 0 : args.Length));
			int i = 0;
			while (i < template.Length) {
				char c = template[i];
				if (c == '<') {
					int j = i + 1;
					while (j < template.Length && template[j] >= '0' && template[j] <= '9') {
						j++;
					}
					if (j > i + 1 && j < template.Length && template[j] == '>' && j - i - 1 <= 9) {
						int idx = int.Parse(template.Substring(i + 1, j - i - 1));
						if (idx < fields.Length) {
							sb.Append(fields[idx]);
							i = j + 1;
							continue;
						}
					}
				}
				sb.Append(c);
				i++;
			}
			return sb.ToString();
		}

		/// <summary>Replaces every occurrence of from in s with to (plain text, left to right).</summary>
		public static string Replace(string s, string from, string to) {
			if (s == null) {
				return null;
			}
			if (string.IsNullOrEmpty(from)) {
				return s;
			}
			return s.Replace(from, to ?? "", StringComparison.Ordinal);
		}
	}

	/// <summary>Packing of two shorts into one int, and flag tests.</summary>
	public static class BitUtil {
		/// <summary>hi in bits 16..31, lo in bits 0..15 (lo is not sign-extended).</summary>
		public static int Join(short hi, short lo) {
			return (hi << 16) | (lo & 0xFFFF);
		}

		/// <summary>The inverse of Join: { hi, lo }.</summary>
		public static short[] Split(int v) {
			return new short[] { (short)(v >> 16), (short)v };
		}

		/// <summary>True when any bit of bit is set in bits.</summary>
		public static bool Check(int bits, int bit) {
			return (bits & bit) != 0;
		}
	}

	/// <summary>Diagnostic log: one line per call on standard error (never stdout).</summary>
	public static class Log {
		/// <summary>Writes msg, followed by arg when arg is not null.</summary>
		public static void Info(string msg, object arg) {
			string line = arg == null ? msg : msg + " " + arg;
			Console.Error.WriteLine(line);
		}

		public static void Info(Exception e) {
			Console.Error.WriteLine(e == null ? "null" : e.ToString());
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
