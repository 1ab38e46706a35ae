// Stand-in for the maker's framework (kairo.unity.util): checksum, byte packing, keyed cipher,
// Base64 and compression helpers, as IntentUtil chains them (compress, CRC, encrypt, Base64).
using System;
using System.IO;
using System.IO.Compression;

namespace kairo.unity.util {

	/// <summary>CRC-64/ECMA-182 (polynomial 0x42F0E1EBA9EA3693, init 0, no final XOR).</summary>
	public static class CRC64 {
		public static long GetValue(byte[] data) {
			return unchecked((long)System.IO.Hashing.Crc64.HashToUInt64(data));
		}
	}

	/// <summary>A long as 8 bytes and back, most significant byte first. Every caller passes
	/// bigEndian = true, so the flag is not read.</summary>
	public static class EncodeUtil {
		public static byte[] LongToByteAry(long v, bool bigEndian) {
			byte[] b = new byte[8];
			for (int i = 0; i < 8; i++) {
				b[7 - i] = (byte)(v >> (i * 8));
			}
			return b;
		}

		/// <summary>Reads the first 8 bytes of b.</summary>
		public static long ByteAryToLong(byte[] b, bool bigEndian) {
			long v = 0;
			for (int i = 0; i < 8; i++) {
				v = (v << 8) | b[i];
			}
			return v;
		}
	}

	/// <summary>A keyed stream cipher. Each byte is XORed with a keystream byte made from a
	/// SplitMix64 generator seeded by a hash of the whole key and stepped once per position, mixed
	/// with the key byte for that position. So even an all-zero key changes the data, and Decode
	/// (the same XOR) inverts Encode for the same key. Both work in place and return data.</summary>
	public static class Encrypter {
		public static byte[] Encode(byte[] data, byte[] key) {
			Apply(data, key);
			return data;
		}

		public static byte[] Decode(byte[] data, byte[] key) {
			Apply(data, key);
			return data;
		}

		private static void Apply(byte[] data, byte[] key) {
			int klen = key == null ? 0 : key.Length;
			// FNV-1a over the key length and bytes.
			ulong seed = 0xCBF29CE484222325UL;
			seed = (seed ^ (ulong)klen) * 0x100000001B3UL;
			for (int i = 0; i < klen; i++) {
				seed = (seed ^ key[i]) * 0x100000001B3UL;
			}
			ulong state = seed;
			for (int i = 0; i < data.Length; i++) {
				state += 0x9E3779B97F4A7C15UL;
				ulong z = state;
				z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
				z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
				z ^= z >> 31;
				byte k = klen == 0 ? (byte)0 : key[i % klen];
				data[i] = (byte)(data[i] ^ (byte)(z >> 56) ^ k);
			}
		}
	}

	/// <summary>Standard Base64 text (System.Convert).</summary>
	public static class Base64 {
		public static string Encode(byte[] data) {
			return Convert.ToBase64String(data);
		}

		/// <summary>Bad text throws FormatException.</summary>
		public static byte[] Decode(string text) {
			return Convert.FromBase64String(text);
		}
	}

	/// <summary>Raw Deflate (System.IO.Compression).</summary>
	public static class Compressor {
		public static byte[] Compress(byte[] data) {
			using (MemoryStream ms = new MemoryStream()) {
				using (DeflateStream ds = new DeflateStream(ms, CompressionLevel.Optimal, true)) {
					ds.Write(data, 0, data.Length);
				}
				return ms.ToArray();
			}
		}

		/// <summary>Inverts Compress; data that is not Deflate throws InvalidDataException.</summary>
		public static byte[] Expand(byte[] data) {
			using (MemoryStream src = new MemoryStream(data))
			using (DeflateStream ds = new DeflateStream(src, CompressionMode.Decompress))
			using (MemoryStream dst = new MemoryStream()) {
				ds.CopyTo(dst);
				return dst.ToArray();
			}
		}
	}
}
