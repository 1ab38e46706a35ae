// Stand-in for the maker's framework (kairo.unity.util): values kept masked in memory (XOR with a
// random per-instance key, so the plain value never sits in the object), and SecureProperty, the
// save container that holds them. Save format (big-endian, through StreamUtil):
//   string name; int n, n ints; int n, n longs; int n, n strings (null allowed);
//   int n, then n binaries as int length (-1 = null) and the bytes.
using System;
using java.io;

namespace kairo.unity.util {

	/// <summary>An int held masked.</summary>
	public class SecureInt {
		private readonly int key_;
		private readonly int masked_;

		public SecureInt() : this(0) {
		}

		/// <summary>Stores v under a fresh key.</summary>
		public SecureInt(int v) {
			key_ = Random.Shared.Next(int.MinValue, int.MaxValue);
			masked_ = v ^ key_;
		}

		public int Get() {
			return masked_ ^ key_;
		}

		public static implicit operator SecureInt(int v) {
			return new SecureInt(v);
		}

		public static implicit operator int(SecureInt s) {
			return s.Get();
		}

		public static SecureInt operator --(SecureInt s) {
			return new SecureInt(s.Get() - 1);
		}
	}

	/// <summary>A long held masked.</summary>
	public class SecureLong {
		private readonly long key_;
		private readonly long masked_;

		/// <summary>Stores v under a fresh key.</summary>
		public SecureLong(long v) {
			key_ = Random.Shared.NextInt64(long.MinValue, long.MaxValue);
			masked_ = v ^ key_;
		}

		public long Get() {
			return masked_ ^ key_;
		}

		public static implicit operator SecureLong(long v) {
			return new SecureLong(v);
		}

		public static implicit operator long(SecureLong s) {
			return s.Get();
		}
	}

	/// <summary>A string held as masked chars. A null string converts to a null SecureString and
	/// back.</summary>
	public class SecureString {
		private readonly char key_;
		private readonly char[] masked_;

		public SecureString(string s) {
			key_ = (char)Random.Shared.Next(1, 0x10000);
			if (s != null) {
				masked_ = new char[s.Length];
				for (int i = 0; i < s.Length; i++) {
					masked_[i] = (char)(s[i] ^ key_ ^ (char)(i * 31));
				}
			}
		}

		/// <summary>null gives null.</summary>
		public static SecureString ValueOf(string s) {
			return s == null ? null : new SecureString(s);
		}

		/// <summary>The plain text of s; null gives null.</summary>
		public static string ToString(SecureString s) {
			return s == null ? null : s.ToString();
		}

		public static implicit operator SecureString(string s) {
			return ValueOf(s);
		}

		/// <summary>The plain text (null only if constructed from null).</summary>
		public override string ToString() {
			if (masked_ == null) {
				return null;
			}
			char[] c = new char[masked_.Length];
			for (int i = 0; i < c.Length; i++) {
				c[i] = (char)(masked_[i] ^ key_ ^ (char)(i * 31));
			}
			return new string(c);
		}
	}

	/// <summary>The save container: masked ints, longs and strings plus raw binaries, with
	/// defaults, loaded from and saved to bytes (format in the file header).</summary>
	public class SecureProperty {
		public SecureInt[] ints;
		public SecureLong[] lngs;
		public SecureString[] strs;
		public byte[][] bins;

		private readonly string name_;

		/// <summary>Every array starts from its defaults; bins[i] is a zeroed byte[defBinSizes[i]].</summary>
		public SecureProperty(string name, int[] defInts, long[] defLngs, string[] defStrs, int[] defBinSizes) {
			name_ = name;
			ints = new SecureInt[defInts.Length];
			for (int i = 0; i < ints.Length; i++) {
				ints[i] = new SecureInt(defInts[i]);
			}
			lngs = new SecureLong[defLngs.Length];
			for (int i = 0; i < lngs.Length; i++) {
				lngs[i] = new SecureLong(defLngs[i]);
			}
			strs = new SecureString[defStrs.Length];
			for (int i = 0; i < strs.Length; i++) {
				strs[i] = new SecureString(defStrs[i]);
			}
			bins = new byte[defBinSizes.Length][];
			for (int i = 0; i < bins.Length; i++) {
				bins[i] = new byte[defBinSizes[i]];
			}
		}

		/// <summary>Reads what Save wrote (the name in the data is not checked). Entries beyond the
		/// data keep their current values; extra entries in the data are ignored. Truncated data
		/// throws an IOException, and damaged counts an exception, before anything changes.</summary>
		public void Load(byte[] data) {
			InputStream input = new ByteArrayInputStream(data);
			StreamUtil.ReadString(input);
			int[] li = new int[StreamUtil.ReadInt(input)];
			for (int i = 0; i < li.Length; i++) {
				li[i] = StreamUtil.ReadInt(input);
			}
			long[] ll = new long[StreamUtil.ReadInt(input)];
			for (int i = 0; i < ll.Length; i++) {
				ll[i] = StreamUtil.ReadLong(input);
			}
			string[] ls = new string[StreamUtil.ReadInt(input)];
			for (int i = 0; i < ls.Length; i++) {
				ls[i] = StreamUtil.ReadString(input);
			}
			byte[][] lb = new byte[StreamUtil.ReadInt(input)][];
			for (int i = 0; i < lb.Length; i++) {
				int len = StreamUtil.ReadInt(input);
				if (len == -1) {
					continue;
				}
				if (len < 0 || len > data.Length) {
					throw new java.io.IOException("bad binary length " + len);
				}
				lb[i] = new byte[len];
				if (len > 0 && input.Read(lb[i], 0, len) != len) {
					throw new java.io.IOException("unexpected end of save data");
				}
			}
			for (int i = 0; i < li.Length && i < ints.Length; i++) {
				ints[i] = new SecureInt(li[i]);
			}
			for (int i = 0; i < ll.Length && i < lngs.Length; i++) {
				lngs[i] = new SecureLong(ll[i]);
			}
			for (int i = 0; i < ls.Length && i < strs.Length; i++) {
				strs[i] = new SecureString(ls[i]);
			}
			for (int i = 0; i < lb.Length && i < bins.Length; i++) {
				bins[i] = lb[i];
			}
		}

		/// <summary>All values in the format Load reads.</summary>
		public byte[] Save() {
			ByteArrayOutputStream bo = new ByteArrayOutputStream();
			StreamUtil.WriteString(bo, name_);
			StreamUtil.WriteInt(bo, ints.Length);
			for (int i = 0; i < ints.Length; i++) {
				StreamUtil.WriteInt(bo, ints[i] == null ? 0 : ints[i].Get());
			}
			StreamUtil.WriteInt(bo, lngs.Length);
			for (int i = 0; i < lngs.Length; i++) {
				StreamUtil.WriteLong(bo, lngs[i] == null ? 0L : lngs[i].Get());
			}
			StreamUtil.WriteInt(bo, strs.Length);
			for (int i = 0; i < strs.Length; i++) {
				StreamUtil.WriteString(bo, SecureString.ToString(strs[i]));
			}
			StreamUtil.WriteInt(bo, bins.Length);
			for (int i = 0; i < bins.Length; i++) {
				if (bins[i] == null) {
					StreamUtil.WriteInt(bo, -1);
				} else {
					StreamUtil.WriteInt(bo, bins[i].Length);
					bo.Write(bins[i], 0, bins[i].Length);
				}
			}
			return bo.ToByteArray();
		}
	}
}
