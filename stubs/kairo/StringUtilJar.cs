// Stand-in for the maker's framework (kairo.unity.util.StringUtil, the part that reads a text file
// from a jar): LoadStringArray. The rest of StringUtil is in Util.cs.
using System.Collections.Generic;
using System.Text;
using kairo.unity.io;

namespace kairo.unity.util {

	public static partial class StringUtil {
		/// <summary>The records of the UTF-8 text file in jar: one per line ("\n"), empty lines
		/// dropped, a leading byte order mark ignored. A missing file throws
		/// java.io.IOException.</summary>
		public static string[] LoadStringArray(JarInflater jar, string file) {
			return SplitRecords(Encoding.UTF8.GetString(jar.GetData(file)));
		}

		/// <summary>The form the game uses for .inf file lists. The flag (true at every call)
		/// changes nothing: the result is the same as LoadStringArray(jar, file).</summary>
		public static string[] LoadStringArray(JarInflater jar, string file, bool flag) {
			return LoadStringArray(jar, file);
		}

		private static string[] SplitRecords(string text) {
			if (text.Length > 0 && text[0] == '\uFEFF') {
				text = text.Substring(1);
			}
			List<string> records = new List<string>();
			foreach (string line in text.Split('\n')) {
				if (line.Length > 0) {
					records.Add(line);
				}
			}
			return records.ToArray();
		}
	}
}
