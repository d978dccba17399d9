/*
 * Resolves integer tokens to strings stored encrypted in an embedded resource, caching each one
 * under a lock. The first call opens the resource and reads a header that selects either one
 * shared key or keys stored with each entry. Each token XORed with a constant gives a stream
 * offset, and the entry there passes through Decryptor.Decrypt and an optional public-key-token
 * XOR before it becomes one-byte or UTF-16 text.
 */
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
			// Once the table is complete, an unknown token returns null instead of reading the
			// closed stream.
			if (StringTable.isComplete)
			{
				string result;
				StringTable.cache.TryGetValue(token, out result);
				return result;
			}
			string text;
			lock (StringTable.cache)
			{
				if (StringTable.cache.TryGetValue(token, out text))
				{
					return text;
				}
				if (StringTable.reader == null)
				{
					Assembly assembly = Assembly.GetExecutingAssembly();
					StringTable.placeholderMode = false;
					StringTable.reader = new BinaryReader(assembly.GetManifestResourceStream("\u2007\u2001\u2003\u2002\u2009\u2001\u200A\u2009\u2000\u2003\u2006\u200B\u2008"));
					short keyCount = (short)(StringTable.reader.ReadInt16() ^ -13531);
					if (keyCount == 0)
					{
						StringTable.keyLength = (short)(StringTable.reader.ReadInt16() ^ 15858);
					}
					else
					{
						StringTable.key = StringTable.reader.ReadBytes(keyCount);
					}
					StringTable.publicKeyToken = assembly.GetName().GetPublicKeyToken();
					// An empty token means the assembly is unsigned, and treating it as null skips
					// the extra XOR pass below.
					if (StringTable.publicKeyToken != null && StringTable.publicKeyToken.Length == 0)
					{
						StringTable.publicKeyToken = null;
					}
				}
				int position = token ^ 2013247929;
				StringTable.reader.BaseStream.Position = position;
				byte[] stringKey;
				if (StringTable.key != null)
				{
					stringKey = StringTable.key;
				}
				else
				{
					short stringKeyLength;
					if (StringTable.keyLength == -1)
					{
						stringKeyLength = (short)(StringTable.reader.ReadInt16() ^ -10694 ^ position);
					}
					else
					{
						stringKeyLength = StringTable.keyLength;
					}
					stringKey = ((stringKeyLength != 0) ? StringTable.reader.ReadBytes(stringKeyLength) : null);
				}
				int byteCount = StringTable.reader.ReadInt32() ^ position ^ 1037466305;
				// The high bit of the stored length marks one byte per character, so 0x80000005
				// means five single-byte characters.
				bool isOneByte = (byteCount & int.MinValue) != 0;
				if (isOneByte)
				{
					byteCount &= int.MaxValue;
				}
				byte[] input = Decryptor.Decrypt(stringKey, StringTable.reader.ReadBytes(byteCount));
				if ((StringTable.publicKeyToken != null) != StringTable.placeholderMode)
				{
					for (int i = 0; i < byteCount; i++)
					{
						byte tokenByte = StringTable.publicKeyToken[i & 7];
						// Rotates the token byte left by three bits, so 0x81 becomes 0x0C.
						tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
						input[i] = (byte)(input[i] ^ tokenByte);
					}
				}
				if (isOneByte && !StringTable.placeholderMode)
				{
					char[] chars = new char[byteCount];
					for (int j = 0; j < byteCount; j++)
					{
						chars[j] = (char)input[j];
					}
					text = new string(chars);
				}
				else
				{
					text = Encoding.Unicode.GetString(input, 0, input.Length);
				}
				if (StringTable.placeholderMode)
				{
					text = (token + byteCount ^ 936568).ToString("X");
				}
				// Interning lets the returned instance be shared with equal string literals
				// elsewhere in the process.
				text = string.Intern(text);
				StringTable.cache.Add(token, text);
				// When the count reaches the table size, the reader and keys are released, and
				// isComplete lets later calls skip the lock.
				if (StringTable.cache.Count == 1240)
				{
					StringTable.reader.Close();
					StringTable.reader = null;
					StringTable.publicKeyToken = null;
					StringTable.key = null;
					StringTable.isComplete = true;
				}
			}
			return text;
		}
	}
