using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
internal static class StringTable
	{
		private static BinaryReader reader;
		private static byte[] key;
		private static short keyLength;
		private static bool placeholderMode;
		private static byte[] publicKeyToken;
		private static bool isComplete;
		private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(1240);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetString(int token)
		{
			if (StringTable.isComplete)
			{
				string result;
				StringTable.cache.TryGetValue(token, out result);
				return result;
			}
			string text2;
			lock (StringTable.cache)
			{
				if (StringTable.cache.TryGetValue(token, out text2))
				{
					return text2;
				}
				if (StringTable.reader == null)
				{
					Assembly assembly = Assembly.GetExecutingAssembly();
					StringTable.placeholderMode = false;
					StringTable.reader = new BinaryReader(assembly.GetManifestResourceStream("\u2007\u2001\u2003\u2002\u2009\u2001\u200A\u2009\u2000\u2003\u2006\u200B\u2008"));
					short num = (short)(StringTable.reader.ReadInt16() ^ -13531);
					if (num == 0)
					{
						StringTable.keyLength = (short)(StringTable.reader.ReadInt16() ^ 15858);
					}
					else
					{
						StringTable.key = StringTable.reader.ReadBytes((int)num);
					}
					AssemblyName name = assembly.GetName();
					StringTable.publicKeyToken = name.GetPublicKeyToken();
					if (StringTable.publicKeyToken != null && StringTable.publicKeyToken.Length == 0)
					{
						StringTable.publicKeyToken = null;
					}
				}
				int position = token ^ 2013247929;
				StringTable.reader.BaseStream.Position = (long)position;
				byte[] array;
				if (StringTable.key != null)
				{
					array = StringTable.key;
				}
				else
				{
					short num3;
					if (StringTable.keyLength == -1)
					{
						num3 = (short)(StringTable.reader.ReadInt16() ^ -10694 ^ position);
					}
					else
					{
						num3 = StringTable.keyLength;
					}
					array = ((num3 != 0) ? StringTable.reader.ReadBytes((int)num3) : null);
				}
				int num4 = StringTable.reader.ReadInt32() ^ position ^ 1037466305;
				bool flag = (num4 & int.MinValue) != 0;
				if (flag)
				{
					num4 &= int.MaxValue;
				}
				byte[] input = Decryptor.Decrypt(array, StringTable.reader.ReadBytes(num4));
				if ((StringTable.publicKeyToken != null) != StringTable.placeholderMode)
				{
					for (int i = 0; i < num4; i++)
					{
						byte b = StringTable.publicKeyToken[i & 7];
						b = (byte)(b << 3 | b >> 5);
						input[i] = (byte)(input[i] ^ b);
					}
				}
				if (flag && !StringTable.placeholderMode)
				{
					char[] array2 = new char[num4];
					for (int j = 0; j < num4; j++)
					{
						array2[j] = (char)input[j];
					}
					text2 = new string(array2);
				}
				else
				{
					text2 = Encoding.Unicode.GetString(input, 0, input.Length);
				}
				if (StringTable.placeholderMode)
				{
					text2 = (token + num4 ^ 936568).ToString("X");
				}
				text2 = string.Intern(text2);
				StringTable.cache.Add(token, text2);
				if (StringTable.cache.Count == 1240)
				{
					StringTable.reader.Close();
					StringTable.reader = null;
					StringTable.publicKeyToken = null;
					StringTable.key = null;
					StringTable.isComplete = true;
				}
			}
			return text2;
		}
	}
