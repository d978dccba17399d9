using System.Runtime.CompilerServices;
internal static class Decryptor
	{
		public static byte[] Decrypt(byte[] key, byte[] data)
		{
			byte b = key[1];
			int length = data.Length;
			byte b2 = (byte)((length + 11) ^ (b + 7));
			uint num = (key[0] | (uint)key[2] << 8) + ((uint)b2 << 3);
			ushort num2 = 0;
			for (int i = 0; i < length; i++)
			{
				if ((i & 1) == 0)
				{
					num = num * 214013U + 2531011U;
					num2 = (ushort)(num >> 16);
				}
				byte b4 = (byte)num2;
				num2 = (ushort)(num2 >> 8);
				byte b5 = data[i];
				data[i] = (byte)(b5 ^ b ^ (b2 + 3) ^ b4);
				b2 = b5;
			}
			return data;
		}
	}
