// Stand-in for the maker's framework (kairo.unity.util.StringUtil, the part that reads a text file
// from a jar): LoadStringArray. The rest of StringUtil is in Util.cs.
using System;
using System.Collections.Generic;
using System.Text;
using kairo.unity.io;

namespace kairo.unity.util {

	public static partial class StringUtil {
		private static readonly UTF8Encoding utf8_ = new UTF8Encoding(false, true);

		/// <summary>The records of the UTF-8 text file in jar: one per line ("\n"; a "\r" before it
		/// is stripped), empty lines dropped, a leading byte order mark ignored. A missing file or
		/// text that is not UTF-8 throws java.io.IOException.</summary>
		public static string[] LoadStringArray(JarInflater jar, string file) {
			byte[] data = jar.GetData(file);
			string text;
			try {
				text = utf8_.GetString(data);
			}
			catch (DecoderFallbackException e) {
				throw new java.io.IOException(file + " is not UTF-8: " + e.Message);
			}
			return SplitRecords(text);
		}

		/// <summary>The form the game uses for .inf file lists. The flag (true at every call)
		/// changes nothing: the result is the same as LoadStringArray(jar, file).</summary>
		public static string[] LoadStringArray(JarInflater jar, string file, bool flag) {
			return LoadStringArray(jar, file);
		}

		internal static string[] SplitRecords(string text) {
			if (text.Length > 0 && text[0] == '\uFEFF') {
				text = text.Substring(1);
			}
			List<string> records = new List<string>();
			foreach (string line in text.Split('\n')) {
				string r = line.EndsWith("\r", StringComparison.Ordinal) ? line.Substring(0, line.Length - 1) : line;
				if (r.Length > 0) {
					records.Add(r);
				}
			}
			return records.ToArray();
		}
	}
}
