// Stand-in for the maker's framework (kairo.unity.util): string, bit and log helpers.
// Only the members the game's files call are here; each does real work.
using System;
using System.Text;

namespace kairo.unity.util {

	/// <summary>String helpers. Partial: LoadStringArray lives in another file.</summary>
	public static partial class StringUtil {
		/// <summary>Splits s at every sep. Empty fields are kept ("a,,b" gives 3, "a," gives 2),
		/// text without sep gives one element and "" gives one empty element.</summary>
		public static string[] Split(string s, string sep) {
			return s.Split(sep, StringSplitOptions.None);
		}

		/// <summary>Fills the slots &lt;0&gt;, &lt;1&gt;, ... of template with the TAB-separated fields of
		/// args, in one pass (inserted text is not scanned again). Slots without a field stay as
		/// they are.</summary>
		public static string Replace(string template, string args) {
			if (template == null) {
				return null;
			}
			string[] fields = args.Split('\t');
			StringBuilder sb = new StringBuilder(template.Length + args.Length);
			int i = 0;
			while (i < template.Length) {
				char c = template[i];
				if (c == '<') {
					int j = i + 1;
					while (j < template.Length && template[j] >= '0' && template[j] <= '9') {
						j++;
					}
					if (j > i + 1 && j < template.Length && template[j] == '>') {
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
			Console.Error.WriteLine(arg == null ? msg : msg + " " + arg);
		}

		public static void Info(Exception e) {
			Console.Error.WriteLine(e == null ? "null" : e.ToString());
		}
	}
}
