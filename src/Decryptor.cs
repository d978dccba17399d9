/*
 * Reverses a byte-wise XOR chain in place, mixing key[1], the previous cipher byte plus 3 and a
 * pseudo-random stream seeded from the key and the data length.
 */
using System.Runtime.CompilerServices;
internal static class Decryptor
	{
		public static byte[] Decrypt(byte[] key, byte[] data)
		{
			byte keyByte = key[1];
			int length = data.Length;
			byte previous = (byte)((length + 11) ^ (keyByte + 7));
			uint seed = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
			ushort randomBits = 0;
			for (int i = 0; i < length; i++)
			{
				if ((i & 1) == 0)
				{
					// One generator step supplies two bytes, low then high, so it advances only on
					// even indices.
					seed = seed * 214013U + 2531011U;
					randomBits = (ushort)(seed >> 16);
				}
				byte randomByte = (byte)randomBits;
				randomBits = (ushort)(randomBits >> 8);
				byte cipherByte = data[i];
				data[i] = (byte)(cipherByte ^ keyByte ^ (previous + 3) ^ randomByte);
				previous = cipherByte;
			}
			return data;
		}
	}
