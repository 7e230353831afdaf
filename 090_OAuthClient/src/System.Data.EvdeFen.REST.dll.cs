/*
 * Gathers several internal helpers. A base class creates one shared FeedUrls object and asks it
 * for MIRORELContext objects. A loader turns a name into an operation, formatter or script
 * instance by trying a series of qualified type names against the context's resolver. A codec
 * normalizes, hashes and checks license bytes held in zero-terminated arrays, changing them in
 * place. The rest are builders for login and OAuth URLs, stream wrappers for reading, writing or
 * collecting bytes in memory, a parser for name=value header parameters, and byte-array helpers.
 * The FeedUrls field is static, so the folder and name given by the first constructor that runs
 * apply to every later instance.
 */
using System;
using System.IO;

namespace OAuthClient
{
	internal abstract class BusContextBase : IDisposable
	{
		/// <summary>
		/// Created lazily by EnsureFeedUrls and shared by every instance. It stays null until a
		/// constructor has run, which is why GetHostInfo returns an empty string before then.
		/// </summary>
		private static FeedUrls feedUrls = null;

		private static System.Collections.Hashtable cache = new System.Collections.Hashtable();

		/// <summary>
		/// Built once in the constructor. GetContext hands back this same object, while
		/// CreateContext builds a new one on each call.
		/// </summary>
		internal MelmeTro.MIRORELContext Context;
		public static bool IsEnabled = false;
		public static bool IsLoaded = false;

		/// <summary>
		/// Stays null when the parameterless constructor is used, so contexts from that path, and
		/// later from CreateContext, get null settings.
		/// </summary>
		private ITypeSource settings;

		private static string cachedName = null;

		public static readonly object syncRoot = new string(new char[1]);

		/// <summary>
		/// Double-checked creation: the outer test skips the lock once the object exists, and the
		/// inner test stops two threads that both saw null from each creating one. Once feedUrls is
		/// set, the folder and name of later calls are ignored.
		/// </summary>
		private void EnsureFeedUrls(string folder, string name)
		{
			if (feedUrls == null)
			{
				lock ("v2")
				{
					if (feedUrls == null)
					{
						feedUrls = new FeedUrls(folder, name);
					}
				}
			}
		}

		/// <summary>
		/// Options handed to FeedUrls.F. The value is 8 unless the four-argument constructor stores
		/// another.
		/// </summary>
		private int options = 8;

		public BusContextBase()
		{
			// If another instance already created feedUrls, this folder and the null name have no
			// effect.
			string ariportfolder = ".";
			EnsureFeedUrls(ariportfolder, null);
			Context = feedUrls.F(new ResultSink(null), null, null, settings, options);
		}

		public BusContextBase(string folder, string name, ITypeSource contextSettings, int contextOptions)
		{
			// Assigned before the F call below, which reads the field, and kept so that
			// CreateContext later reuses the same options.
			options = contextOptions;
			EnsureFeedUrls(folder, name);
			settings = contextSettings;
			Context = feedUrls.F(new ResultSink(null), null, null, contextSettings, options);
		}

		/// <summary>
		/// Builds a fresh context from the stored settings and options on every call. It does not
		/// replace the Context field.
		/// </summary>
		public MelmeTro.MIRORELContext CreateContext()
		{
			return feedUrls.F(new ResultSink(null), null, null, settings, options);
		}

		public MelmeTro.MIRORELContext GetContext()
		{
			return Context;
		}

		public static string GetHostInfo()
		{
			if (feedUrls != null)
			{
				return feedUrls.E();
			}
			return "";
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Registers each provider under the key returned by its dO(). The key is added to
		/// context.jrm.jll, and a bsN wrapping the provider is stored in context.r under that key.
		/// An empty array changes nothing.
		/// </summary>
		internal static void RegisterOperations(ExecutionContext2 context, PropertyProvider[] providers)
		{
			foreach (PropertyProvider provider in providers)
			{
				context.jrm.jll.Add(provider.dO());
				context.r[provider.dO()] = new bsN(provider);
			}
		}
	}

	internal class ProviderSettings : BusContextBase
	{
		public static string DefaultProviderName = "CData Provider";

		public static bool UseCache = false;

		public static bool AllowSave = false;

		public static string DefaultDialect = "net";

		public ProviderSettings()
		{
		}

		public ProviderSettings(string folder, string name, ITypeSource contextSettings, int contextOptions) : base(folder, name, contextSettings, contextOptions)
		{
		}

		public static string ResolveName(string name)
		{
			return null;
		}
	}

	/// <summary>
	/// Each Load method pairs its result type with a kind number: operation 1, formatter 2, item
	/// formatter 3, feed formatter 4, compiled script 5. It asks for an instance of that kind and
	/// throws MIRORELException when none is found.
	/// </summary>
	internal sealed class OperationLoader
	{
		private static object syncLock = new object();

		private static System.Collections.Hashtable cache = new System.Collections.Hashtable();

		public OperationLoader()
		{
		}

		public MelmeTro.MIRORELOperation LoadOperation(string name, ExecutionContext2 context)
		{
			// FindInstance only returns objects that GetKind rates as 1, and those are all
			// MIRORELOperation, so the cast below holds.
			object instance = FindInstance(name, 1, context);
			if (instance == null)
			{
				throw new MelmeTro.MIRORELException("mirorel:load_operation", "The operation '" + name + "' could not be found.");
			}
			return (MelmeTro.MIRORELOperation)instance;
		}

		public MelmeTro.MIRORELFormatter LoadFormatter(string name, ExecutionContext2 context)
		{
			object instance = FindInstance(name, 2, context);
			if (instance == null)
			{
				throw new MelmeTro.MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (MelmeTro.MIRORELFormatter)instance;
		}

		public MelmeTro.MIRORELItemFormatter LoadItemFormatter(string name, ExecutionContext2 context)
		{
			// GetKind returns 3 only for an item formatter that is not also an operation,
			// formatter or feed formatter. An item formatter that also implements MIRORELFormatter
			// is therefore never returned here.
			object instance = FindInstance(name, 3, context);
			if (instance == null)
			{
				throw new MelmeTro.MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (MelmeTro.MIRORELItemFormatter)instance;
		}

		public MelmeTro.MIRORELFeedFormatter LoadFeedFormatter(string name, ExecutionContext2 context)
		{
			object instance = FindInstance(name, 4, context);
			if (instance == null)
			{
				throw new MelmeTro.MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (MelmeTro.MIRORELFeedFormatter)instance;
		}

		public IScriptHandler LoadCompiledScript(string name, ExecutionContext2 context)
		{
			// Unlike the other loaders, this does one lookup of the name exactly as given, with no
			// MelmeTro prefix and no ToOpsName. If the created object is not rated 5 by GetKind,
			// the result is null rather than an exception.
			ResolvedType entry = context.k().hv(name, 5);
			if (entry == null || entry.E == null)
			{
				throw new MelmeTro.MIRORELException("mirorel:load_compiled_script", "The compiled script type '" + name + "' could not be found.");
			}
			return (IScriptHandler)CreateInstance(entry, 5);
		}

		/// <summary>
		/// Lookup order: the "MelmeTro."-prefixed name first, then the bare name, then, for formatter
		/// kinds, the Formatters namespace, followed by the ItemFormatters or FeedFormatters
		/// namespace. Each namespace is tried as given and then in lower case. The first entry
		/// whose instance has the requested kind wins; if none does, the result is null.
		/// </summary>
		private object FindInstance(string name, int kind, ExecutionContext2 context)
		{
			ResolvedType entry = null;
			IRunTypeResolver registry = context.k();
			// ToOpsName may return null, in which case the raw name serves as the type name.
			string typeName = ResourceHelper.ToOpsName(name);
			if (typeName == null)
			{
				typeName = name;
			}
			// Every candidate goes through CreateInstance, which builds the type and throws the
			// object away unless its kind matches. A name that resolves to a type of the wrong
			// kind therefore falls through to the next candidate.
			entry = registry.hv("MelmeTro." + typeName, kind);
			object instance = CreateInstance(entry, kind);
			if (instance == null)
			{
				entry = registry.hv(typeName, kind);
				instance = CreateInstance(entry, kind);
				if (instance == null)
				{
					entry = registry.hv(typeName, kind);
					instance = CreateInstance(entry, kind);
					if (instance == null && (kind == 2 || kind == 3 || kind == 4))
					{
						// The third candidate lower-cases the name as passed in, not the ToOpsName
						// result. It differs from the second only when ToOpsName changed the name.
						instance = CreateInstance(registry.hv("MelmeTro.Formatters." + typeName, kind), kind);
						if (instance == null)
						{
							instance = CreateInstance(registry.hv("MelmeTro.Formatters." + typeName.ToLowerInvariant(), kind), kind);
						}
						if (instance == null)
						{
							instance = CreateInstance(registry.hv("MelmeTro.Formatters." + name.ToLowerInvariant(), kind), kind);
						}
						// Kind 2 stops after the Formatters namespace. Only kinds 3 and 4 go on to
						// their own namespaces.
						if (instance == null && kind == 3)
						{
							instance = CreateInstance(registry.hv("MelmeTro.ItemFormatters." + typeName, kind), kind);
							if (instance == null)
							{
								instance = CreateInstance(registry.hv("MelmeTro.ItemFormatters." + typeName.ToLowerInvariant(), kind), kind);
							}
							if (instance == null)
							{
								instance = CreateInstance(registry.hv("MelmeTro.ItemFormatters." + name.ToLowerInvariant(), kind), kind);
							}
						}
						else if (instance == null && kind == 4)
						{
							instance = CreateInstance(registry.hv("MelmeTro.FeedFormatters." + typeName, kind), kind);
							if (instance == null)
							{
								instance = CreateInstance(registry.hv("MelmeTro.FeedFormatters." + typeName.ToLowerInvariant(), kind), kind);
							}
							if (instance == null)
							{
								instance = CreateInstance(registry.hv("MelmeTro.FeedFormatters." + name.ToLowerInvariant(), kind), kind);
							}
						}
					}
				}
			}
			return instance;
		}

		private object CreateInstance(ResolvedType entry, int kind)
		{
			if (entry == null)
			{
				return null;
			}
			object instance = null;
			if (entry.E != null)
			{
				// Activator.CreateInstance needs a public parameterless constructor. A type
				// without one throws here instead of yielding null, and that exception escapes
				// FindInstance and the Load methods.
				instance = Activator.CreateInstance(entry.E);
			}
			if (instance != null && GetKind(instance) == kind)
			{
				return instance;
			}
			return null;
		}

		/// <summary>
		/// Order matters: an object implementing several of these interfaces gets the first kind
		/// that matches. For example, any MIRORELFormatter counts as 2, even if it is also a feed
		/// formatter.
		/// </summary>
		private int GetKind(object instance)
		{
			if (instance is MelmeTro.MIRORELOperation)
			{
				return 1;
			}
			if (instance is MelmeTro.MIRORELFormatter)
			{
				return 2;
			}
			if (instance is MelmeTro.MIRORELFeedFormatter)
			{
				return 4;
			}
			if (instance is MelmeTro.MIRORELItemFormatter)
			{
				return 3;
			}
			if (instance is IScriptHandler)
			{
				return 5;
			}
			return -1;
		}
	}

	/// <summary>
	/// Works on zero-terminated byte arrays, mostly in place. Keys are normalized to a 32-entry
	/// alphabet, hashed with a block cipher, and checked against codes, machine ids and dates.
	/// Results are integer codes, with 0 when every check passes.
	/// </summary>
	internal class LicenseKeyCodec
	{
		/// <summary>
		/// Set by the static constructor. A byte's position in this table is its digit value, 0 to
		/// 31.
		/// </summary>
		internal static byte[] Base32Alphabet;

		internal static bool UseClusterId()
		{
			return false;
		}

		public static string DecodeUtf8(byte[] data, int offset, int count)
		{
			return System.Text.Encoding.UTF8.GetString(data, offset, count);
		}

		public static byte[] EncodeUtf8(string text)
		{
			return System.Text.Encoding.UTF8.GetBytes(text);
		}

		public static void CopyBytes(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length)
		{
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}

		public static bool IsKnownEditionCode(byte code)
		{
			char c = (char)code;
			switch (c)
			{
			case 'A':
			case 'C':
			case 'D':
			case 'E':
			case 'V':
			case 'X':
			case 'Z':
			case 'S':
			case 'T':
			case 'P':
			case 'M':
				return true;
			default:
				return false;
			}
		}

		public static bool IsExtendedCode(byte code)
		{
			// Compares raw byte values. CheckExpiry and GetDaysRemaining read date fields only
			// when this returns true for key byte 5.
			return code == 88 || code == 90;
		}

		public static bool IsProCode(byte code)
		{
			return code == 80;
		}

		public static bool IsLegacyCode(byte code)
		{
			char c = (char)code;
			switch (c)
			{
			case 'A':
			case 'B':
			case 'C':
			case 'D':
			case 'V':
			case 'Z':
				return true;
			default:
				return false;
			}
		}

		public static bool IsCustomCode(byte code)
		{
			return code == 67 || code == 84;
		}

		public static bool IsBasicCode(byte code)
		{
			return code == 66 || code == 90;
		}

		static LicenseKeyCodec()
		{
			Base32Alphabet = new byte[32]
			{
				48,
				49,
				50,
				51,
				52,
				53,
				54,
				55,
				56,
				57,
				65,
				66,
				67,
				68,
				69,
				70,
				71,
				72,
				74,
				75,
				77,
				78,
				80,
				82,
				83,
				84,
				85,
				86,
				87,
				88,
				89,
				90
			};
		}

		/// <summary>
		/// Encrypts one 64-bit block in place over 32 rounds: sum grows by delta each round, and
		/// each half is updated from the other half, the sum and two of the four key words.
		/// Additions on uint wrap modulo 2^32 in the default unchecked context.
		/// </summary>
		internal static void EncryptBlock(uint[] block, uint[] key)
		{
			uint left = block[0];
			uint right = block[1];
			uint delta = 2654435769u;
			uint rounds = 32u;
			uint sum = 0u;
			while (rounds-- > 0)
			{
				sum += delta;
				// + binds tighter than ^, so this adds to left the XOR of (right<<4)+key[0],
				// right+sum and (right>>5)+key[1].
				left += (right << 4) + key[0] ^ (right + sum ^ (right >> 5) + key[1]);
				right += (left << 4) + key[2] ^ (left + sum ^ (left >> 5) + key[3]);
			}
			block[0] = left;
			block[1] = right;
		}

		/// <summary>
		/// Lowest address is least significant: bytes 01 02 03 04 give ((4*256+3)*256+2)*256+1 =
		/// 0x04030201. Needs offset+3 inside data.
		/// </summary>
		internal static uint ReadLittleEndian(byte[] data, int offset)
		{
			return ((((data[offset + 3] & 0xFFu) * 256u + (data[offset + 2] & 0xFFu)) * 256u + (data[offset + 1] & 0xFFu)) * 256u + (data[offset] & 0xFFu));
		}

		internal static void WriteLittleEndian(uint value, byte[] data, int offset)
		{
			data[offset++] = (byte)value;
			data[offset++] = (byte)((value >> 8) & 0xFFu);
			data[offset++] = (byte)((value >> 16) & 0xFFu);
			data[offset++] = (byte)((value >> 24) & 0xFFu);
		}

		/// <summary>
		/// Reads two block words from data and four key words from cipherKey at the same offset,
		/// encrypts, and writes the block back starting at index 0. ComputeChecksum passes offset
		/// 0, so cipherKey must hold at least 16 bytes.
		/// </summary>
		internal static void ApplyCipher(byte[] data, int offset, byte[] cipherKey)
		{
			uint[] block = new uint[2];
			uint[] key = new uint[4];
			int index;
			for (index = 0; index < 2; index++)
			{
				block[index] = ReadLittleEndian(data, offset + index * 4);
			}
			for (index = 0; index < 4; index++)
			{
				key[index] = ReadLittleEndian(cipherKey, offset + index * 4);
			}
			EncryptBlock(block, key);
			for (index = 0; index < 2; index++)
			{
				WriteLittleEndian(block[index], data, index * 4);
			}
		}

		/// <summary>
		/// The digit is reduced modulo 32, so every byte maps to some alphabet entry; for example
		/// 33 gives the entry at position 1.
		/// </summary>
		internal static byte ToAlphabetChar(byte digit)
		{
			byte value = digit;
			return Base32Alphabet[value % 32];
		}

		/// <summary>
		/// Shifts ASCII lower-case letters to upper case and remaps four specific byte values onto
		/// others. It then searches Base32Alphabet linearly, returning the position or -1 for a
		/// byte not in the table.
		/// </summary>
		internal static sbyte FromAlphabetChar(byte character)
		{
			if (character >= 97 && character <= 122)
			{
				character = (byte)(character - 32);
			}
			if (character == 73)
			{
				character = 49;
			}
			if (character == 76)
			{
				character = 49;
			}
			if (character == 79)
			{
				character = 48;
			}
			if (character == 81)
			{
				character = 48;
			}
			sbyte digit = 0;
			while (digit < 32)
			{
				if (character == Base32Alphabet[digit])
				{
					return digit;
				}
				digit = (sbyte)(digit + 1);
			}
			return -1;
		}

		internal static byte ToUpperAscii(byte character)
		{
			if (character >= 97 && character <= 122)
			{
				character = (byte)(character - 32);
			}
			return character;
		}

		/// <summary>
		/// Compacts the zero-terminated run at start in place. Each accepted byte is rewritten at
		/// the write position as its canonical alphabet entry, rejected bytes are dropped, and the
		/// vacated tail is zeroed so the run stays terminated. Three input bytes with the middle
		/// one rejected leave two bytes and return 2. The buffer needs a zero at or after start, or
		/// the scan runs off its end.
		/// </summary>
		protected internal static int NormalizeBase32(byte[] buffer, int start)
		{
			int readPos = start;
			int writePos = start;
			while (buffer[readPos] != 0)
			{
				sbyte digit = FromAlphabetChar(buffer[readPos]);
				if (-1 != digit)
				{
					buffer[writePos++] = ToAlphabetChar((byte)digit);
				}
				else
				{
					buffer[readPos] = 0;
				}
				readPos++;
			}
			for (int i = writePos; i < readPos; i++)
			{
				buffer[i] = 0;
			}
			return writePos - start;
		}

		/// <summary>
		/// Pads data itself with zeros to a multiple of 5 bytes and writes a terminator, so data
		/// needs room for the padding plus one byte. Every 5 bytes, or 40 bits, become 8
		/// characters: length 8 pads to 10 and yields 16 characters plus a trailing zero.
		/// </summary>
		internal static byte[] EncodeBase32(byte[] data, int length)
		{
			while (length % 5 != 0)
			{
				data[length++] = 0;
			}
			data[length] = 0;
			int outputLength = length / 5 * 8;
			byte[] output = new byte[outputLength + 1];
			int index = 0;
			while (index < length)
			{
				// The output array is at least as long as the padded input, so ConvertBitWidth can
				// regroup the bits inside it.
				output[index] = data[index];
				index++;
			}
			ConvertBitWidth(output, length * 8);
			for (index = 0; index < outputLength; index++)
			{
				output[index] = ToAlphabetChar(output[index]);
			}
			output[outputLength] = 0;
			return output;
		}

		/// <summary>
		/// Regroups bitCount bits held 8 per byte, lowest bit first, into 5-bit values held one per
		/// byte, in place. Walking down from the highest bit means a write to output byte bit/5
		/// only changes input bits that were already read, or rewrites a bit with its own value.
		/// </summary>
		internal static void ConvertBitWidth(byte[] data, int bitCount)
		{
			for (int bit = bitCount - 1; bit >= 0; bit--)
			{
				if ((data[bit / 8] & (1 << bit % 8)) != 0)
				{
					data[bit / 5] |= (byte)(1 << bit % 5);
				}
				else
				{
					data[bit / 5] = (byte)(data[bit / 5] & ~(1 << bit % 5));
				}
				// Once the lowest bit of an output byte is written, its three high bits, which
				// still hold input data, are cleared, leaving a value from 0 to 31.
				if (bit % 5 == 0)
				{
					data[bit / 5] = (byte)(data[bit / 5] & 0x1F);
				}
			}
		}

		/// <summary>
		/// Reads each argument as an ASCII digit and adds their sum to each of the first 16 bytes.
		/// For example, digits 2 and 3 add 5 to each byte, and byte overflow wraps.
		/// </summary>
		protected internal static void AddDigitOffsets(byte[] data, byte first, byte second)
		{
			for (int i = 0; i < 16; i++)
			{
				data[i] = (byte)(data[i] + (first - 48) + (second - 48));
			}
		}

		/// <summary>
		/// Normalizes key into a 301-byte work area, optionally appends a separator and the
		/// normalized suffix, and pads with zeros to a multiple of 8. Each 8-byte block is then
		/// XORed into checksum, followed by one cipher pass. Only the first 8 of the 14 returned
		/// bytes are set, and an empty normalized key returns all zeros. key must be shorter than
		/// 301 bytes.
		/// </summary>
		internal static byte[] ComputeChecksum(byte[] key, byte[] suffix, byte[] cipherKey)
		{
			byte[] buffer = new byte[301];
			byte[] checksum = new byte[14];
			CopyBytes(key, 0, buffer, 0, key.Length);
			int length = NormalizeBase32(buffer, 0);
			if (length == 0)
			{
				return checksum;
			}
			if (suffix != null && suffix.Length != 0)
			{
				// The separator overwrites the terminator. The suffix copy stops at the suffix's
				// first zero, at its end, or one byte before the buffer end, so a terminator still
				// fits.
				buffer[length++] = 42;
				int index;
				for (index = length; index < buffer.Length - 1 && index - length < suffix.Length && suffix[index - length] != 0; index++)
				{
					buffer[index] = suffix[index - length];
				}
				buffer[index] = 0;
				// Normalization starts after the separator, so the separator byte stays even if it
				// is not in the alphabet.
				length += NormalizeBase32(buffer, length);
			}
			// Positions past the data are already zero, so this only rounds length up: 13 bytes
			// become two 8-byte blocks.
			while (length % 8 != 0)
			{
				buffer[length++] = 0;
			}
			for (int block = 0; block < length / 8; block++)
			{
				for (int k = 0; k < 8; k++)
				{
					checksum[k] = (byte)(checksum[k] ^ buffer[8 * block + k]);
				}
				ApplyCipher(checksum, 0, cipherKey);
			}
			return checksum;
		}

		/// <summary>
		/// Encodes the first 8 checksum bytes, padded to 10, as 16 characters and cuts the text to
		/// 12 with a terminator. The 14-byte checksum array gives EncodeBase32 room for its padding
		/// and terminator.
		/// </summary>
		internal static byte[] ComputeLicenseHash(byte[] key, byte[] suffix, byte[] cipherKey)
		{
			byte[] hash = EncodeBase32(ComputeChecksum(key, suffix, cipherKey), 8);
			hash[12] = 0;
			return hash;
		}

		/// <summary>
		/// Copies code up to its first zero, at most 30 bytes, normalizes it, and compares it with
		/// the expected hash for key and suffix. Returns 1 if the code ends before the compared
		/// length, 2 at the first differing character, 3 if it runs past 12 characters, and 0 on a
		/// match.
		/// </summary>
		public static int ValidateLicense(byte[] key, byte[] suffix, byte[] code, byte[] cipherKey)
		{
			byte[] normalized = new byte[31];
			int i = 0;
			while (i < normalized.Length - 1 && code[i] != 0)
			{
				normalized[i] = code[i];
				i++;
			}
			normalized[i] = 0;
			NormalizeBase32(normalized, 0);
			byte[] expected = ComputeLicenseHash(key, suffix, cipherKey);
			int result = 1;
			// A normalized code of exactly 6 characters is checked against only the first 6 hash
			// characters; anything longer is checked against all 12.
			for (i = 0; i < ((normalized[6] == 0) ? 6 : 12); i++)
			{
				if (normalized[i] != 0)
				{
					result = 0;
				}
				if (normalized[i] == 0)
				{
					return 1;
				}
				if (normalized[i] != expected[i])
				{
					return 2;
				}
			}
			if (normalized[12] != 0)
			{
				return 3;
			}
			if (result != 0)
			{
				return 4;
			}
			return 0;
		}

		public static string GetMachineName()
		{
			return System.Environment.MachineName;
		}

		/// <summary>
		/// Hashes the machine name into 8 characters. On Mac a fixed string is returned instead,
		/// and if reading the name throws, the hash of the fixed default is returned.
		/// </summary>
		public static string GetMachineId()
		{
			string machineName = "00000000";
			string platform = PlatformInfo.GetPlatformName();
			if ("Mac".Equals(platform))
			{
				return "11111111";
			}
			try
			{
				machineName = GetMachineName();
			}
			catch (Exception)
			{
			}
			return HashSeed(machineName);
		}

		public static string GetClusterId()
		{
			return System.Environment.GetEnvironmentVariable("SSIS_CLUSTERID");
		}

		public static string GetClusterKey()
		{
			return HashSeed(GetClusterId());
		}

		/// <summary>
		/// Puts a marker byte before the seed in a 100-byte buffer and hashes it with an empty
		/// suffix and a fixed cipher key, returning the first 8 hash characters. A seed over 99
		/// UTF-8 bytes makes CopyBytes throw, and a null seed, such as an unset SSIS_CLUSTERID,
		/// makes UTF8.GetBytes throw.
		/// </summary>
		public static string HashSeed(string seed)
		{
			byte[] buffer = new byte[100];
			byte[] seedBytes = EncodeUtf8(seed);
			CopyBytes(seedBytes, 0, buffer, 1, seedBytes.Length);
			buffer[0] = 65;
			byte[] cipherKey = EncodeUtf8("PLACEHOLDER_KEY!");
			return DecodeUtf8(ComputeLicenseHash(buffer, new byte[0], cipherKey), 0, 8);
		}

		/// <summary>
		/// Expands length bytes into 2*length characters in place, each byte's high then low nibble
		/// looked up in hexDigits; byte 0x3C gives hexDigits[3] then hexDigits[12]. Working from
		/// the last byte down means no byte is overwritten before it is read. data needs room for
		/// 2*length bytes.
		/// </summary>
		public static byte[] ToHexBytes(byte[] data, int length)
		{
			byte[] hexDigits = new byte[16]
			{
				48,
				49,
				50,
				51,
				52,
				53,
				54,
				55,
				56,
				57,
				65,
				66,
				67,
				68,
				69,
				70
			};
			for (int index = length - 1; index >= 0; index--)
			{
				byte value = data[index];
				data[2 * index + 1] = hexDigits[value & 0xF];
				value >>= 4;
				data[2 * index] = hexDigits[value];
			}
			return data;
		}

		/// <summary>
		/// Packs character pairs back into bytes in place, high nibble first. Any byte outside the
		/// two accepted ranges zeroes the first length bytes and returns at once, so a partly
		/// decoded result is never returned.
		/// </summary>
		public static byte[] FromHexBytes(byte[] data, int length)
		{
			for (int i = 0; i < length / 2; i++)
			{
				byte digit = data[2 * i];
				if (digit >= 48 && digit <= 57)
				{
					data[i] = (byte)((digit - 48) << 4);
				}
				else if (digit >= 65 && digit <= 70)
				{
					data[i] = (byte)((digit - 65 + 10) << 4);
				}
				else
				{
					for (i = 0; i < length; i++)
					{
						data[i] = 0;
					}
					return data;
				}
				digit = data[2 * i + 1];
				if (digit >= 48 && digit <= 57)
				{
					data[i] += (byte)(digit - 48);
				}
				else if (digit >= 65 && digit <= 70)
				{
					data[i] += (byte)(digit - 65 + 10);
				}
				else
				{
					for (i = 0; i < length; i++)
					{
						data[i] = 0;
					}
					return data;
				}
			}
			return data;
		}

		/// <summary>
		/// Builds a 64-byte record: key in bytes 0 to 39, machine id in 40 to 47, bytes 48 and 49
		/// untouched, and 12 hash characters in 50 to 61. It then hex-expands the record to 128
		/// characters and terminates it, so block needs at least 129 bytes, key 40 and machineId 8.
		/// </summary>
		public static byte[] BuildLicenseBlock(byte[] block, byte[] key, byte[] machineId, byte[] cipherKey)
		{
			if (block != null)
			{
				block[0] = 0;
			}
			// Normalizes the caller's key array in place. If nothing survives, block returns with
			// only byte 0 cleared.
			NormalizeBase32(key, 0);
			if (key[0] == 0)
			{
				return block;
			}
			byte[] hash = ComputeLicenseHash(key, machineId, cipherKey);
			for (int i = 0; i < 40; i++)
			{
				block[i] = key[i];
			}
			for (int i = 40; i < 48; i++)
			{
				block[i] = machineId[i - 40];
			}
			for (int i = 50; i < 62; i++)
			{
				block[i] = hash[i - 50];
			}
			block = ToHexBytes(block, 64);
			block[128] = 0;
			return block;
		}

		public static byte[] CreateLicenseKey(byte[] block, byte[] key, byte[] cipherKey)
		{
			byte[] machineId = null;
			// UseClusterId returns false, so the machine-name hash is what gets bound into the
			// block.
			if (UseClusterId())
			{
				machineId = EncodeUtf8(GetClusterKey());
			}
			else
			{
				machineId = EncodeUtf8(GetMachineId());
			}
			return BuildLicenseBlock(block, key, machineId, cipherKey);
		}

		/// <summary>
		/// Returns 17 for a missing block or one shorter than 129 bytes, and 18 when the decoded
		/// block is empty. It then splits out key, machine id and code at BuildLicenseBlock's
		/// offsets, and returns any nonzero ValidateLicense result as is.
		/// </summary>
		public static int VerifyLicense(byte[] block, byte[] cipherKey, int version)
		{
			if (block == null)
			{
				return 17;
			}
			if (block.Length - 1 < 128)
			{
				return 17;
			}
			// Decodes the caller's array in place, so afterwards it holds bytes rather than hex
			// text.
			block = FromHexBytes(block, 128);
			block[64] = 0;
			if (block[0] == 0)
			{
				return 18;
			}
			byte[] key = new byte[40];
			byte[] machineId = new byte[9];
			byte[] code = new byte[16];
			for (int i = 0; i < 40; i++)
			{
				key[i] = block[i];
			}
			for (int i = 40; i < 49; i++)
			{
				machineId[i - 40] = block[i];
			}
			for (int i = 50; i < 62; i++)
			{
				code[i - 50] = block[i];
			}
			int result = ValidateLicense(key, machineId, code, cipherKey);
			if (result != 0)
			{
				return result;
			}
			// Key byte 5, upper-cased, picks the further checks for this license.
			char edition = (char)ToUpperAscii(block[5]);
			switch (edition)
			{
			case 'A':
			case 'B':
			case 'D':
			case 'V':
			{
				byte[] keyText = new byte[41];
				CopyBytes(block, 0, keyText, 0, 40);
				keyText[40] = 0;
				NormalizeBase32(keyText, 0);
				if (DecodeUtf8(keyText, 0, keyText.Length - 1).Equals("N1RN1R"))
				{
					return 24;
				}
				// result is 0 here, because nonzero results were returned above.
				return result;
			}
			case 'X':
			{
				// Compares the first 8 characters of this machine's current id with those stored
				// at offset 40. Any difference returns 20; otherwise the date check decides.
				byte[] currentMachineId = EncodeUtf8(GetMachineId());
				for (int i = 0; i < 8; i++)
				{
					if (currentMachineId[i] != block[40 + i])
					{
						return 20;
					}
				}
				return CheckExpiry(block);
			}
			case 'Z':
				return CheckExpiry(block);
			case 'C':
				if (version == 0)
				{
					return result;
				}
				// version must equal the two decimal digits at positions 6 and 7; digits 1 and 5
				// require version 15, and anything else returns 11. Version 0 skips this check.
				if (version != 10 * (block[6] - 48) + block[7] - 48)
				{
					return 11;
				}
				return 0;
			// Any other edition byte returns 10, even though the hash matched.
			default:
				return 10;
			}
		}

		/// <summary>
		/// When upper-cased key byte 5 has one particular value, any revision passes. Otherwise
		/// upper-cased byte 3 must equal revision, or 21 is returned, so revision must be upper
		/// case to ever match a letter.
		/// </summary>
		public static int CheckRevisionCode(byte[] key, char revision)
		{
			if (ToUpperAscii(key[5]) == 86)
			{
				return 0;
			}
			if (ToUpperAscii(key[3]) != revision)
			{
				return 21;
			}
			return 0;
		}

		public static int CheckRevisionCodeChar(byte[] key, char revision)
		{
			if (ToUpperAscii(key[5]) == 86)
			{
				return 0;
			}
			if (ToUpperAscii(key[3]) != revision)
			{
				return 21;
			}
			return 0;
		}

		/// <summary>
		/// Writes a terminator into the array's last byte and normalizes the caller's key in place
		/// before reading fields. For edition bytes accepted by IsExtendedCode, it reads month, day
		/// and two-digit year at 6 to 11 and a validity length in days at 12 to 13, all as decimal
		/// digit pairs.
		/// </summary>
		public static int CheckExpiry(byte[] key)
		{
			key[key.Length - 1] = 0;
			NormalizeBase32(key, 0);
			if (IsExtendedCode(key[5]))
			{
				int validDays = 10 * (key[12] - 48) + (key[13] - 48);
				DateTime now = DateTime.Now;
				int today = DayNumber(now.Year, now.Month, now.Day);
				int year = 10 * (key[10] - 48) + (key[11] - 48) + 2000;
				int month = 10 * (key[6] - 48) + (key[7] - 48);
				int day = 10 * (key[8] - 48) + (key[9] - 48);
				int issued = DayNumber(year, month, day);
				// With issue day number D and 30 valid days, day D+30 or later returns 9, and a
				// clock earlier than D-30 returns 12.
				if (today >= issued + validDays)
				{
					return 9;
				}
				if (today < issued - validDays)
				{
					return 12;
				}
			}
			return 0;
		}

		/// <summary>
		/// With issue day number 100, 30 valid days and today 110, the result is 20. Before day
		/// 100, from day 130 on, or for other editions, it is 0.
		/// </summary>
		public static int GetDaysRemaining(byte[] key)
		{
			key[key.Length - 1] = 0;
			NormalizeBase32(key, 0);
			if (IsExtendedCode(key[5]))
			{
				int validDays = 10 * (key[12] - 48) + (key[13] - 48);
				DateTime now = DateTime.Now;
				int today = DayNumber(now.Year, now.Month, now.Day);
				int year = 10 * (key[10] - 48) + (key[11] - 48) + 2000;
				int month = 10 * (key[6] - 48) + (key[7] - 48);
				int day = 10 * (key[8] - 48) + (key[9] - 48);
				int issued = DayNumber(year, month, day);
				if (today >= issued + validDays)
				{
					return 0;
				}
				if (today < issued)
				{
					return 0;
				}
				return issued + validDays - today;
			}
			return 0;
		}

		/// <summary>
		/// Counts 365 days per year since 2000, plus the full months before month, plus day. Only
		/// the current year's February gets a 29th day, for years where (year-2000) is divisible by
		/// 4; for example month 3 of such a year adds 31 + 29 before day.
		/// </summary>
		private static int DayNumber(int year, int month, int day)
		{
			int[] monthDays = new int[12]
			{
				31,
				28,
				31,
				30,
				31,
				30,
				31,
				31,
				30,
				31,
				30,
				31
			};
			int days = 0;
			bool leapYear = (year - 2000) % 4 == 0;
			for (int i = 0; i < month - 1; i++)
			{
				if (i == 1 & leapYear)
				{
					days += 29;
				}
				else
				{
					days += monthDays[i];
				}
			}
			return 365 * (year - 2000) + days + day;
		}
	}

	/// <summary>
	/// Builds login URLs from a cloud name, an optional tenant and a protocol version.
	/// </summary>
	internal class AuthEndpoints
	{
		private static string GetLoginHost(string cloud)
		{
			string str = "https://login.microsoftonline.com/";
			// Matching is exact and case-sensitive. An unknown cloud falls back to the first host,
			// and both US government names share one host. A null cloud throws.
			if (cloud.Equals("CHINA"))
			{
				str = "https://login.chinacloudapi.cn/";
			}
			else if (cloud.Equals("GERMANY"))
			{
				str = "https://login.microsoftonline.de/";
			}
			else if (cloud.Equals("USGOVT"))
			{
				str = "https://login.microsoftonline.us/";
			}
			else if (cloud.Equals("USGOVTDOD"))
			{
				str = "https://login.microsoftonline.us/";
			}
			return str;
		}

		public static string GetAuthorizeUrl(string cloud, string tenant, int version)
		{
			return GetOAuthBase(cloud, tenant, version) + "authorize";
		}

		public static string GetTokenUrl(string cloud, string tenant, int version)
		{
			return GetOAuthBase(cloud, tenant, version) + "token";
		}

		/// <summary>
		/// The tenant segment is added only when StringUtil2.Tk(tenant) is false. Version 2 with a
		/// tenant gives the host, then tenant/oauth2/v2.0/, and only version 2 adds the v2.0
		/// segment.
		/// </summary>
		private static string GetOAuthBase(string cloud, string tenant, int version)
		{
			string text = GetLoginHost(cloud);
			if (!StringUtil2.Tk(tenant))
			{
				text = text + tenant + "/";
			}
			text += "oauth2/";
			if (version == 2)
			{
				text += "v2.0/";
			}
			return text;
		}

		/// <summary>
		/// Has no oauth2/ segment, so version 2 gives the host, then tenant/v2.0/adminconsent.
		/// </summary>
		public static string GetAdminConsentUrl(string cloud, string tenant, int version)
		{
			string text = GetLoginHost(cloud);
			if (!StringUtil2.Tk(tenant))
			{
				text = text + tenant + "/";
			}
			if (version == 2)
			{
				text += "v2.0/";
			}
			return text + "adminconsent";
		}

		public static bool IsConsentNeeded(bool checkScopes, string scope, string required, string token)
		{
			return IsConsentNeededForScopes(checkScopes, new string[1]
			{
				scope
			}, required, token);
		}

		/// <summary>
		/// With checkScopes set, StringUtil2.ET over the scopes and required value decides.
		/// Otherwise consent is needed whenever StringUtil2.Tk(token) is false.
		/// </summary>
		public static bool IsConsentNeededForScopes(bool checkScopes, string[] scopes, string required, string token)
		{
			if (checkScopes)
			{
				return StringUtil2.ET(scopes, required, true);
			}
			return !StringUtil2.Tk(token);
		}

		/// <summary>
		/// Throws TimeParseException naming the field when StringUtil2.Tk reports the value as
		/// true.
		/// </summary>
		public static void RequireValue(string value, string name)
		{
			if (StringUtil2.Tk(value))
			{
				throw new TimeParseException(name + " is required to authenticate.");
			}
		}
	}

	internal class CamlQueryTemplates : QueryTemplateBase
	{
		private static string SelectColumnsKey = "SPSelectColumns";

		private static string CamlQueryKey = "CAMLQuery";

		private static string NotNullCondition = "<IsNotNull><FieldRef Name='ID'/></IsNotNull>";

		private static string OrderByClause = "<OrderBy><FieldRef Name=\"ID\" /></OrderBy>";
	}

	/// <summary>
	/// A read wrapper that keeps its own position in BytesRead. SkipForward, SkipBackward and
	/// SetPosition move the stream by assigning Position from that counter, so they need a seekable
	/// stream.
	/// </summary>
	internal class InputStreamSource : IDataStream, IStorage
	{
		protected internal Stream BaseStream;

		protected internal long BytesRead;

		protected internal int BufferSize;

		public InputStreamSource(string path)
		{
			FileAccess access = FileAccess.Read;
			// ReadWrite sharing lets other handles keep the file open for writing while it is
			// read.
			FileShare share = FileShare.ReadWrite;
			FileMode mode = FileMode.Open;
			Stream stream = File.Open(path, mode, access, share);
			Initialize(stream, int.MaxValue);
		}

		public InputStreamSource(string path, int bufferSize)
		{
			FileAccess access = FileAccess.Read;
			FileShare share = FileShare.ReadWrite;
			FileMode mode = FileMode.Open;
			Stream stream = File.Open(path, mode, access, share);
			Initialize(stream, bufferSize);
		}

		public InputStreamSource(Stream stream)
		{
			Initialize(stream, int.MaxValue);
		}

		private void Initialize(Stream stream, int bufferSize)
		{
			BaseStream = stream;
			BufferSize = bufferSize;
			CheckStream();
		}

		/// <summary>
		/// Reading BaseStream.CanSeek here makes a null stream fail during construction rather than
		/// at first use.
		/// </summary>
		private void CheckStream()
		{
			CanSeek();
		}

		public bool CanSeek()
		{
			return BaseStream.CanSeek;
		}

		public bool CanRead()
		{
			return true;
		}

		public bool CanWrite()
		{
			return false;
		}

		public bool IsRewindable()
		{
			return true;
		}

		public bool IsSequential()
		{
			return true;
		}

		/// <summary>
		/// Moves BaseStream without changing BytesRead, so later skips and SetPosition calls start
		/// from the old count.
		/// </summary>
		public void Seek(long offset, SeekMode mode)
		{
			if (CanSeek())
			{
				switch (mode)
				{
				case SeekMode.Current:
					BaseStream.Seek(offset, SeekOrigin.Current);
					break;
				case SeekMode.Begin:
					BaseStream.Seek(offset, SeekOrigin.Begin);
					break;
				case SeekMode.End:
					BaseStream.Seek(offset, SeekOrigin.End);
					break;
				}
				return;
			}
			throw new IOException("Seek/reset is not supported.");
		}

		public int ReadBuffer(byte[] buffer)
		{
			// BytesRead grows by the count read; a count of -1 adds nothing, and at end of stream
			// Stream.Read returns 0.
			int count = BaseStream.Read(buffer, 0, buffer.Length);
			BytesRead += ((count == -1) ? 0 : count);
			return count;
		}

		public int ReadRange(byte[] buffer, int offset, int length)
		{
			int count = BaseStream.Read(buffer, offset, length);
			BytesRead += ((count == -1) ? 0 : count);
			return count;
		}

		public void WriteAll(byte[] data)
		{
		}

		public void Write(byte[] data, int offset, int count)
		{
		}

		public void SkipForward(long count)
		{
			BytesRead += count;
			BaseStream.Position = BytesRead;
		}

		public void SkipBackward(long count)
		{
			BytesRead -= count;
			BaseStream.Position = BytesRead;
		}

		/// <summary>
		/// With BytesRead 100 and position 40, this calls SkipBackward(60), leaving BytesRead and
		/// Position at 40.
		/// </summary>
		public void SetPosition(int position)
		{
			long target = position;
			if (target > BytesRead)
			{
				SkipForward(target - BytesRead);
			}
			else
			{
				SkipBackward(BytesRead - target);
			}
		}

		public void Rewind()
		{
			SetPosition(0);
		}

		public void CloseSource()
		{
			BaseStream.Close();
		}

		public void Flush()
		{
		}

		/// <summary>
		/// Needs a stream that reports Length, and relies on BytesRead matching the real position.
		/// </summary>
		public long RemainingBytes()
		{
			return BaseStream.Length - BytesRead;
		}
	}

	/// <summary>
	/// A write wrapper: read methods return -1 and positioning methods do nothing.
	/// </summary>
	internal class OutputStreamSink : IDataStream, IStorage
	{
		private Stream stream;

		public OutputStreamSink(string path)
			: this(path, true)
		{
		}

		/// <summary>
		/// FileMode.Append creates a missing file and writes after existing content.
		/// FileMode.Create truncates an existing file.
		/// </summary>
		public OutputStreamSink(string path, bool append)
		{
			if (append)
			{
				stream = new FileStream(path, FileMode.Append);
			}
			else
			{
				stream = new FileStream(path, FileMode.Create);
			}
		}

		public OutputStreamSink(Stream output)
		{
			stream = output;
		}

		public bool CanSeek()
		{
			return false;
		}

		public bool CanRead()
		{
			return false;
		}

		public bool CanWrite()
		{
			return true;
		}

		public bool IsRewindable()
		{
			return false;
		}

		public bool IsSequential()
		{
			return false;
		}

		public void Seek(long offset, SeekMode mode)
		{
		}

		public int ReadBuffer(byte[] buffer)
		{
			return -1;
		}

		public int ReadRange(byte[] buffer, int offset, int length)
		{
			return -1;
		}

		public void WriteAll(byte[] data)
		{
			Write(data, 0, data.Length);
		}

		public void Write(byte[] data, int offset, int count)
		{
			stream.Write(data, offset, count);
		}

		public void SkipForward(long count)
		{
		}

		public void SkipBackward(long count)
		{
		}

		public void SetPosition(int position)
		{
		}

		public void Rewind()
		{
		}

		public void CloseSource()
		{
			stream.Close();
		}

		public void Flush()
		{
			stream.Flush();
		}

		public long RemainingBytes()
		{
			return -1L;
		}
	}

	internal class StreamSourceFactory
	{
		public static IDataStream CreateSource(object source, bool forWriting, int bufferSize)
		{
			if (forWriting)
			{
				return CreateSinkFromObject(source, StreamDirection.Write);
			}
			return CreateFromStream(source, StreamDirection.Read, bufferSize);
		}

		/// <summary>
		/// Returns null for a null source, for a source that is not a Stream, and for any direction
		/// other than Read. bufferSize is not passed on.
		/// </summary>
		public static IDataStream CreateFromStream(object source, StreamDirection direction, int bufferSize)
		{
			if (source == null)
			{
				return null;
			}
			if (source is Stream && direction == StreamDirection.Read)
			{
				return new InputStreamSource(source as Stream);
			}
			return null;
		}

		/// <summary>
		/// The Memory direction returns a new LogStreamSink whatever target is. A non-Stream target
		/// with Write gives null.
		/// </summary>
		public static IDataStream CreateSinkFromObject(object target, StreamDirection direction)
		{
			if (target != null && target is Stream && direction == StreamDirection.Write)
			{
				return new OutputStreamSink(target as Stream);
			}
			if (direction == StreamDirection.Memory)
			{
				return new LogStreamSink();
			}
			return null;
		}

		/// <summary>
		/// The write path uses the one-argument OutputStreamSink constructor, so files are opened
		/// in append mode.
		/// </summary>
		public static IDataStream OpenSource(string path, bool forWriting)
		{
			if (!forWriting)
			{
				return new InputStreamSource(path);
			}
			return new OutputStreamSink(path);
		}

		public static IDataStream OpenSourceWithBuffer(string path, bool forWriting, int bufferSize)
		{
			if (!forWriting)
			{
				return new InputStreamSource(path, bufferSize);
			}
			return new OutputStreamSink(path);
		}
	}

	/// <summary>
	/// Collects every write in an in-memory ByteBuffer2 that ToString returns as ANSI text.
	/// </summary>
	internal class LogStreamSink : IDataStream, IStorage
	{
		private ByteBuffer2 buffer = new ByteBuffer2();

		public bool CanSeek()
		{
			return false;
		}

		public bool CanRead()
		{
			return false;
		}

		public bool CanWrite()
		{
			return true;
		}

		public bool IsRewindable()
		{
			return false;
		}

		public bool IsSequential()
		{
			return false;
		}

		public void Seek(long offset, SeekMode mode)
		{
		}

		public int ReadBuffer(byte[] data)
		{
			return -1;
		}

		public int ReadRange(byte[] data, int offset, int length)
		{
			return -1;
		}

		/// <summary>
		/// MIRORELException from the buffer is swallowed, so a failed append loses the data silently.
		/// </summary>
		public void WriteAll(byte[] data)
		{
			try
			{
				buffer.AppendBytes(data);
			}
			catch (MelmeTro.MIRORELException)
			{
			}
		}

		public void Write(byte[] data, int offset, int count)
		{
			try
			{
				buffer.AppendRange(data, offset, count);
			}
			catch (MelmeTro.MIRORELException)
			{
			}
		}

		public void SkipForward(long count)
		{
		}

		public void SkipBackward(long count)
		{
		}

		public void SetPosition(int position)
		{
		}

		/// <summary>
		/// Clears the collected bytes rather than moving a read position.
		/// </summary>
		public void Rewind()
		{
			buffer.Reset();
		}

		public void CloseSource()
		{
		}

		public void Flush()
		{
		}

		public long RemainingBytes()
		{
			return -1L;
		}

		public override string ToString()
		{
			return buffer.ToAnsiString();
		}
	}

	internal class HeaderParameter
	{
		private bool nameOnly = false;

		private string rawText = "";

		private string name = "";

		private string value = "";

		private int index = -1;

		private string indexText = "";

		public HeaderParameter(string text)
			: this(text, false)
		{
		}

		/// <summary>
		/// Parses text of the form name=value or name[index]=value. Leading and trailing spaces are
		/// trimmed from name and value, and null or empty text leaves every field at its default.
		/// </summary>
		public HeaderParameter(string text, bool unescape)
		{
			rawText = text;
			if (text == null || text.Length == 0)
			{
				return;
			}
			// Only the first = splits, so later = characters stay in the value.
			int pos = text.IndexOf("=");
			if (pos == -1)
			{
				nameOnly = true;
				name = text.Trim();
			}
			else
			{
				name = StringHelper.S(text, 0, pos).Trim();
				if (pos < text.Length - 1)
				{
					value = StringHelper.S(text, pos + 1).Trim();
				}
				// The opening quote is always dropped, but the closing one only if present. Quotes
				// are stripped whether or not unescape is set.
				if (value.StartsWith("\""))
				{
					int length = value.Length;
					if (value[length - 1] == '"')
					{
						length--;
					}
					value = StringHelper.S(value, 1, length);
					if (unescape)
					{
						TextBuilder2 builder = new TextBuilder2();
						for (int i = 0; i < value.Length; i++)
						{
							// Backslash followed by r, n or t becomes that control character, and
							// before any other character it yields that character. A lone trailing
							// backslash is kept.
							if (value[i] == '\\' && i + 1 < value.Length)
							{
								i++;
								if (value[i] == 'r')
								{
									builder.nwd('\r');
								}
								else if (value[i] == 'n')
								{
									builder.nwd('\n');
								}
								else if (value[i] == 't')
								{
									builder.nwd('\t');
								}
								else
								{
									builder.nwd(value[i]);
								}
							}
							else
							{
								builder.nwd(value[i]);
							}
						}
						value = builder.ToString();
					}
				}
			}
			// Text between [ and the next ] goes to indexText and is cut from the name. Without a
			// ], everything after [ is taken.
			pos = name.IndexOf("[");
			if (pos != -1)
			{
				int end = name.IndexOf("]", pos);
				if (end < 0)
				{
					end = name.Length;
				}
				if (end != pos)
				{
					indexText = StringHelper.S(name, pos + 1, end).Trim();
				}
				name = StringHelper.S(name, 0, pos) + ((end == name.Length) ? "" : StringHelper.S(name, end + 1));
			}
		}

		/// <summary>
		/// Parses indexText on first use and caches the result. A failed parse leaves -1 and is
		/// retried on every later call.
		/// </summary>
		public int GetIndex()
		{
			if (index < 0)
			{
				try
				{
					index = int.Parse(indexText);
				}
				catch (Exception)
				{
				}
			}
			return index;
		}

		public bool IsNameOnly()
		{
			return nameOnly;
		}

		public bool NameEquals(string other)
		{
			return StringUtil2.kC(name, other);
		}

		public string GetName()
		{
			return name;
		}

		public string GetValue()
		{
			return value;
		}

		public string GetRawText()
		{
			return rawText;
		}

		public string GetValueString()
		{
			return value;
		}

		/// <summary>
		/// The value is lower-cased and trimmed first. The fallback is false here and 0 for the
		/// integer forms.
		/// </summary>
		public bool ValueAsBool()
		{
			return StringUtil2.kd(value.ToLower().Trim(), false);
		}

		public int ValueAsInt()
		{
			return StringUtil2.kW(value.ToLower().Trim(), 0);
		}

		public long ValueAsLong()
		{
			return StringUtil2.kS(value.ToLower().Trim(), 0L);
		}
	}

	internal class ByteArrayHelper
	{
		public static byte[] EmptyBytes = new byte[0];

		/// <summary>
		/// Clamps offset and length into the array instead of throwing: length 10, offset 8 and
		/// length 5 copy 2 bytes.
		/// </summary>
		public static byte[] GetSubArray(byte[] data, int offset, int length)
		{
			if (data == null)
			{
				// Returns the shared static EmptyBytes, so writing into the result would change it
				// for every caller.
				return EmptyBytes;
			}
			if (offset < 0)
			{
				offset = 0;
			}
			else if (offset > data.Length)
			{
				offset = data.Length;
			}
			if (length < 0)
			{
				length = 0;
			}
			if (offset + length > data.Length)
			{
				length = data.Length - offset;
			}
			return CopySegment(data, offset, length);
		}

		private static byte[] CopySegment(byte[] data, int offset, int length)
		{
			byte[] segment = new byte[length];
			BufferCopy.a(data, offset, segment, 0, length);
			return segment;
		}

		internal static byte[] ConvertSegment(byte[] data, int offset, int length)
		{
			try
			{
				return StringUtil2.wk(StringUtil2.Ez(data, offset, length));
			}
			catch (Exception err)
			{
				// Every conversion failure is rethrown as an MIRORELException that keeps the original
				// as its inner exception.
				throw new MelmeTro.MIRORELException("Converter2", StringUtil2.wZ(err), err);
			}
		}
	}
}
