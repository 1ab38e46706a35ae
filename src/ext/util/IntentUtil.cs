/*
 * Packs bytes into an encoded string and unpacks such strings back. Packing compresses the data,
 * prefixes an 8-byte CRC64, runs Encrypter.Encode with a byte key and Base64-encodes the result.
 * Unpacking runs the same steps in reverse and checks the CRC before expanding. Both directions
 * build the key the same way, so any key change must be made in both methods.
 */
using System;
using java.io;
using kairo.unity.util;
using UnityEngine;
using kairo.unity;

namespace ext.util
{
	using java.io;
	using java.lang;
	using kairo.unity.util;

	/// <summary>
	/// ユーティリティ
	/// </summary>
	public class IntentUtil
	{
		public IntentUtil ()
		{
		}

		/// <summary>
		/// sendDataの先頭にCRCを付加する
		/// </summary>
		private static byte[] AddCrcTo (byte[] sendData)
		{
			// The layout is 8 CRC bytes, then the payload. The same true flag passed here and to
			// ByteAryToLong keeps the byte order the same on both sides.
			byte[] sendDataAddCRC = new byte[sendData.Length + 8]; // CRCの8byteを先頭に
			JSystem.Arraycopy (EncodeUtil.LongToByteAry (CRC64.GetValue (sendData), true), 0, sendDataAddCRC, 0, 8);
			JSystem.Arraycopy (sendData, 0, sendDataAddCRC, 8, sendData.Length);
			return sendDataAddCRC;
		}

		private static SecureString EncodeSendData (byte[] sendData)
		{
			int[] iKeys = {
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000
			};
			// Each int becomes four key bytes, low-order byte first.
			byte[] keys = new byte[iKeys.Length * 4];
			for (int i = 0; i < keys.Length; i++) {
				keys [i] = (byte)((iKeys [i / 4] >> (i % 4) * 8) & 0xFF);
			}

			Encrypter.Encode (sendData, keys);

			return new SecureString (Base64.Encode (sendData));
		}

		/// <summary>
		/// sendDataを圧縮 -> crc -> Encryptという順に変換し、SecureStringを返す
		/// </summary>
		public static SecureString PackSendData (byte[] sendData)
		{
			sendData = Compressor.Compress (sendData);
			sendData = AddCrcTo (sendData);

			return EncodeSendData (sendData);
		}

		private static byte[] DecodeReceivedData (string receivedData)
		{
			byte[] recvData = Base64.Decode (receivedData);

			int[] iKeys = {
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000, 
				0x00000000
			};
			byte[] keys = new byte[iKeys.Length * 4];
			for (int i = 0; i < keys.Length; i++) {
				keys [i] = (byte)((iKeys [i / 4] >> (i % 4) * 8) & 0xFF);
			}

			Encrypter.Decode (recvData, keys);

			return recvData;
		}

		private static byte[] RemoveCrcFrom (byte[] receivedData)
		{
			// The first 8 bytes are read as the CRC of the rest. Input shorter than 8 bytes gives
			// a negative array size and throws.
			long crc = EncodeUtil.ByteAryToLong (receivedData, true);
	
			byte[] compressed = new byte[receivedData.Length - 8];

			JSystem.Arraycopy (receivedData, 8, compressed, 0, compressed.Length);
			
			// A CRC mismatch throws a plain Exception, which UnpackReceivedData passes on rather
			// than returning a value.
			if (CRC64.GetValue (compressed) != crc) {
				throw new System.Exception ();
			}

			return compressed;
		}

		/// <summary>
		/// 受信したデータをunpackする
		/// </summary>
		public static byte[] UnpackReceivedData (string receivedData)
		{
			// The steps run in exactly the reverse of PackSendData's order.
			byte[] recvData = DecodeReceivedData (receivedData);
			
			recvData = RemoveCrcFrom (recvData);

			return Compressor.Expand (recvData);
		}
	}
}
