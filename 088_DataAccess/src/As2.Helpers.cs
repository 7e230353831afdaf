using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	// The interfaces As2Sender and AS2Receiver are listed under: no caller names a member of either, so they stay empty.
	internal interface IEventSink2
	{
	}

	internal interface IConfigurableComponent
	{
	}

	// AS2Receiver's error for a received file name it refuses (codes 776-778: a name with a path, a reserved name, an
	// existing file); its catch tells it apart from the other EdiExceptions
	internal sealed class FileNameRejectedException : EdiException
	{
		public FileNameRejectedException(int code, string message) : base(code, message) { }
	}

	internal partial class EdiException
	{
		// AS2Receiver's rethrow of a processing error under its own message: the inner error's code kept
		public EdiException(Exception inner, string message) : this(inner, E(inner), message) { }
	}

	internal static partial class StringUtil2
	{
		// As2Sender/AS2Receiver's substrings by start and end index (StringSlicer.Slice's)
		public static string Slice(string a, int start, int end) { return StringSlicer.Range(a, start, end); }
		public static string Slice(string a, int start) { return StringSlicer.TailOf(a, start); }

		// As2Sender's certificate exchange XML as UTF-8 (GetUtf8Bytes)
		public static byte[] EncodeUtf8(string a) { return GetUtf8Bytes(a); }

		// the MIC as Base64 text in ASCII bytes (As2Sender's OriginalMic, AS2Receiver's receivedFileHash; lineBreaks false in
		// every call: one line, as the Received-Content-MIC header carries it)
		public static byte[] Base64Encode(byte[] data, bool lineBreaks)
		{
			return Encoding.ASCII.GetBytes(Convert.ToBase64String(data, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
		}
		public static byte[] EncodeBase64(byte[] data, bool lineBreaks) { return Base64Encode(data, lineBreaks); }

		// the Base64 MIC kept as bytes decoded (AS2Receiver measures the digest's length so)
		public static byte[] DecodeBase64(byte[] data) { return Convert.FromBase64String(Encoding.ASCII.GetString(data)); }

		// ASCII bytes to text and back (the MIC in the MDN, a file name in a MIME body)
		public static string BytesToAscii(byte[] data) { return data == null ? "" : Encoding.ASCII.GetString(data); }
		public static byte[] StringToBytes(string a) { return Encoding.ASCII.GetBytes(a ?? ""); }

		// lower-case hexadecimal (As2Sender's resend file key, beside its ToHex of the MIC)
		public static string HexEncode(byte[] data)
		{
			StringBuilder builder = new StringBuilder(data.Length * 2);
			foreach (byte item in data)
			{
				builder.Append(item.ToString("x2"));
			}
			return builder.ToString();
		}

		// the local part of AS2Receiver's MDN Message-ID (As2Sender's NewUniqueId)
		public static string GenerateUniqueId() { return NewUniqueId(); }
	}

	internal partial class TempFile
	{
		// As2Sender's and AS2Receiver's directories made with their missing parents
		public void CreateDirectory() { Directory.CreateDirectory(path); }
		public void CreateDirectories() { Directory.CreateDirectory(path); }

		// AS2Receiver's marker and certificate files: created only when none exists (Ph)
		public bool CreateNewFile() { return Ph(); }

		// the separator AS2Receiver puts between a folder and a file name (GetSeparator)
		public static char DirectorySeparator() { return GetSeparator(); }
	}

	internal sealed partial class TokenReader
	{
		// As2Sender's MDN lines (StringTokenizer's f/w)
		public bool HasMore() { return f(); }
		public string Next() { return w(); }
	}

	internal static partial class HeaderParser2
	{
		// As2Sender's MDN headers and disposition fields, AS2Receiver's request headers (ParseHeaders, i)
		public static void Parse(ObjectList2 headers, string text) { ParseHeaders(headers, text); }
		public static bool HasHeader(ObjectList2 headers, string name) { return i(headers, name); }
	}

	internal partial class EmptyBytes
	{
		// the CRLFCRLF that ends an MDN file's headers (e)
		public static readonly byte[] HeaderTerminator = e;
	}

	internal static partial class ArrayUtil
	{
		// the thread number in As2Sender's log timestamps
		public static int GetThreadId() { return Environment.CurrentManagedThreadId; }
	}

	internal static partial class CryptoFactory
	{
		// As2Sender's SHA-1 of the resend key (i)
		public static System.Security.Cryptography.HashAlgorithm CreateHash(string name) { return i(name); }
	}

	internal partial class ByteBuilder
	{
		// AS2Receiver's request header bytes, read with ReadByte (an int: -1 is tested before)
		public void AppendByte(int value) { AppendByte((byte)value); }
	}

	internal sealed partial class FileWriter2
	{
		// AS2Receiver's restart file (g, x, T)
		public void Seek(long position) { g(position); }
		public void Write(byte[] data, int offset, int count) { x(data, offset, count); }
		public void Close() { T(); }
	}

	internal partial class MimeContent
	{
		// the charset of the received content type (LN)
		public string GetCharset() { return LN(); }
	}
}
