// Stand-in for the maker's framework (kairo.unity.util.StreamUtil): big-endian reads and writes of
// primitive values, strings and nested int arrays over java.io streams. Formats:
//   byte 1, bool 1 (0 / 1), short 2, int 4, long 8 bytes, most significant byte first.
//   string: unsigned 16-bit length of the UTF-8 bytes, then the bytes; length 0xFFFF means null.
//   int[][]: int length (-1 = null), rows likewise, 4-byte ints.
using System;
using System.Text;
using java.io;

namespace kairo.unity.util {

	public static class StreamUtil {
		private const int NULL_STRING = 0xFFFF;

		// ---- reads ----

		private static int ReadUnsigned(InputStream input) {
			int b = input.Read();
			if (b < 0) {
				throw new java.io.IOException("unexpected end of stream");
			}
			return b & 0xFF;
		}

		/// <summary>One byte, signed (-128..127). Throws java.io.IOException at the end of the stream.</summary>
		public static sbyte ReadByte(InputStream input) {
			return (sbyte)ReadUnsigned(input);
		}

		public static bool ReadBoolean(InputStream input) {
			return ReadUnsigned(input) != 0;
		}

		public static short ReadShort(InputStream input) {
			int hi = ReadUnsigned(input);
			int lo = ReadUnsigned(input);
			return (short)((hi << 8) | lo);
		}

		public static int ReadInt(InputStream input) {
			int v = 0;
			for (int i = 0; i < 4; i++) {
				v = (v << 8) | ReadUnsigned(input);
			}
			return v;
		}

		public static long ReadLong(InputStream input) {
			long v = 0;
			for (int i = 0; i < 8; i++) {
				v = (v << 8) | (long)ReadUnsigned(input);
			}
			return v;
		}

		/// <summary>Reads what WriteString wrote (null included).</summary>
		public static string ReadString(InputStream input) {
			int len = ((int)ReadShort(input)) & 0xFFFF;
			if (len == NULL_STRING) {
				return null;
			}
			byte[] b = new byte[len];
			ReadFully(input, b);
			return Encoding.UTF8.GetString(b);
		}

		/// <summary>Reads an int[][] (T) written by WriteArray; width is 4 at every call.</summary>
		public static T ReadArray<T>(InputStream input, int width) {
			return (T)(object)ReadArrayOf(typeof(T), input);
		}

		private static Array ReadArrayOf(Type type, InputStream input) {
			int n = ReadInt(input);
			if (n == -1) {
				return null;
			}
			if (n < 0) {
				throw new java.io.IOException("bad array length " + n);
			}
			Type elem = type.GetElementType();
			if (elem == typeof(int)) {
				int[] a = new int[n];
				for (int i = 0; i < n; i++) {
					a[i] = ReadInt(input);
				}
				return a;
			}
			Array r = Array.CreateInstance(elem, n);
			for (int i = 0; i < n; i++) {
				r.SetValue(ReadArrayOf(elem, input), i);
			}
			return r;
		}

		/// <summary>Everything left in the stream.</summary>
		public static byte[] Read(InputStream input) {
			ByteArrayOutputStream bo = new ByteArrayOutputStream();
			byte[] buf = new byte[4096];
			while (true) {
				int n = input.Read(buf, 0, buf.Length);
				if (n < 0) {
					break;
				}
				bo.Write(buf, 0, n);
			}
			return bo.ToByteArray();
		}

		private static void ReadFully(InputStream input, byte[] b) {
			int off = 0;
			while (off < b.Length) {
				int n = input.Read(b, off, b.Length - off);
				if (n < 0) {
					throw new java.io.IOException("unexpected end of stream");
				}
				off += n;
			}
		}

		// ---- writes ----

		public static void WriteByte(OutputStream output, sbyte v) {
			output.Write(v & 0xFF);
		}

		public static void WriteBoolean(OutputStream output, bool v) {
			output.Write(v ? 1 : 0);
		}

		public static void WriteShort(OutputStream output, short v) {
			output.Write((v >> 8) & 0xFF);
			output.Write(v & 0xFF);
		}

		public static void WriteInt(OutputStream output, int v) {
			for (int s = 24; s >= 0; s -= 8) {
				output.Write((v >> s) & 0xFF);
			}
		}

		public static void WriteLong(OutputStream output, long v) {
			for (int s = 56; s >= 0; s -= 8) {
				output.Write((int)((v >> s) & 0xFF));
			}
		}

		/// <summary>UTF-8 length (0..65534) and bytes; null is written as length 0xFFFF. Longer text
		/// throws java.io.IOException.</summary>
		public static void WriteString(OutputStream output, string s) {
			if (s == null) {
				WriteShort(output, unchecked((short)NULL_STRING));
				return;
			}
			byte[] b = Encoding.UTF8.GetBytes(s);
			if (b.Length >= NULL_STRING) {
				throw new java.io.IOException("string too long: " + b.Length + " bytes");
			}
			WriteShort(output, unchecked((short)b.Length));
			output.Write(b, 0, b.Length);
		}

		/// <summary>a in 4-byte ints (width is 4 at every call).</summary>
		public static void WriteArray(OutputStream output, int[][] a, int width) {
			WriteArrayOf(output, a);
		}

		private static void WriteArrayOf(OutputStream output, Array a) {
			if (a == null) {
				WriteInt(output, -1);
				return;
			}
			WriteInt(output, a.Length);
			int[] ints = a as int[];
			if (ints != null) {
				for (int i = 0; i < ints.Length; i++) {
					WriteInt(output, ints[i]);
				}
				return;
			}
			for (int i = 0; i < a.Length; i++) {
				WriteArrayOf(output, (Array)a.GetValue(i));
			}
		}
	}
}
