// The MIME parts' names for what the driver holds under other names: PathHelper is TempFile (a file path: its name,
// its length) and ProtocolException is EdiException (the components' error: a code and a message, GetMessage of any error).
global using PathHelper = DataAccess.TempFile;
global using ProtocolException = DataAccess.EdiException;

using System.Text;

namespace DataAccess
{
	/// <summary>
	/// CloneableBase is BaseCommand under MimeEntity's name: MimeContent, the driver's other MIME holder, derives from
	/// BaseCommand and gives its charset as LN(); MimeEntity gives its charset as GetBodyText(), so either name reads it.
	/// </summary>
	internal abstract class CloneableBase : BaseCommand
	{
		public virtual string GetBodyText() { return base.LN(); }

		public override string LN() { return GetBodyText(); }
	}

	/// <summary>The listener of a MultipartMessage: tB a header parsed (the part's index, -1 the main part, its name and
	/// value), cL the progress of a decode in percent.</summary>
	internal interface WriteListener
	{
		void tB(int partIndex, string name, byte[] value);

		void cL(int percent);
	}

	/// <summary>MimeEntity's empty byte array.</summary>
	internal static class Defaults2
	{
		public static readonly byte[] EmptyBytes = DataAccess.EmptyBytes.hmj;
	}

	/// <summary>
	/// The header lines of a MIME entity as a list of CommandLine2 (name, value): Y/ParseHeaders reads "Name: value" lines
	/// into the list, a line that starts with a space or a tab continuing the last header's value as one more word (as
	/// Pop3Client's AddHeader joins its w/D pieces); FormatHeaders writes them back one "Name: value" line each, i/HasHeader
	/// tells whether a header of that name (any case) is there, Unquote drops the double quotes around a value.
	/// </summary>
	internal static partial class HeaderParser2
	{
		public static void ParseHeaders(ObjectList2 headers, string text)
		{
			string[] lines = (text ?? "").Replace("\r\n", "\n").Split('\n');
			for (int k = 0; k < lines.Length; k++)
			{
				string line = lines[k];
				if (line.Trim().Length == 0)
				{
					continue;
				}
				int colon = line.IndexOf(':');
				if ((line[0] == ' ' || line[0] == '\t' || colon < 0) && headers.Count > 0)
				{
					((CommandLine2)headers[headers.Count - 1]).AppendWord(line.Trim());
				}
				else if (colon > 0)
				{
					headers.Add(new CommandLine2(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
				}
			}
		}

		public static void Y(ObjectList2 headers, string text) { ParseHeaders(headers, text); }

		public static string FormatHeaders(ObjectList2 headers)
		{
			StringBuilder text = new StringBuilder();
			for (int k = 0; k < headers.Count; k++)
			{
				CommandLine2 header = (CommandLine2)headers[k];
				text.Append(header.GetCommand()).Append(": ").Append(header.GetText()).Append("\r\n");
			}
			return text.ToString();
		}

		public static bool i(ObjectList2 headers, string name)
		{
			for (int k = 0; k < headers.Count; k++)
			{
				if (StringUtil2.EqualsIgnoreCase(((CommandLine2)headers[k]).GetCommand(), name))
				{
					return true;
				}
			}
			return false;
		}

		public static string Unquote(string value)
		{
			return value != null && value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
		}
	}

	internal static class BoundarySearchStreamNames
	{
		/// <summary>ReadAllText with the component's TextCodec, which decodes a body as a TextDecoder does (i).</summary>
		public static string ReadAllText(this BoundarySearchStream stream, TextCodec codec) { return codec.i(stream.ReadAllBytes()); }
	}

	internal partial class TempFile
	{
		public string GetFileName() { return Y(); }

		/// <summary>A new empty file in the folder (MultipartMessage's TempFilePath; the temporary folder when empty).</summary>
		public static TempFile p(string folder) { return CreateTemp(folder); }
	}

	internal partial class DataStream
	{
		/// <summary>The source's length (an error when the stream has none, which MimeEntity counts as 0).</summary>
		public int GetLength() { return (int)InnerStream.Length; }

		public void Write(byte[] a) { WriteAll(a); }
	}

	internal partial class EmptyBytes
	{
		/// <summary>The blank line that ends a header block: MultipartMessage and SoapSecurityProcessor read a part's headers up
		/// to it, GisbSender's receipt headers too (its error 305 names the separator CRLFCRLF).</summary>
		public static readonly byte[] e = CommonConstants.DoubleCrLfBytes;
	}

	internal partial class ByteBuilder
	{
		/// <summary>A builder holding the bytes (MultipartMessage and GisbSender start one so and append to it).</summary>
		public ByteBuilder(byte[] a) : this(a.Length) { C(a); }

		/// <summary>The bytes appended (its one caller fills a new builder with a part's first bytes, then appends CRLF).</summary>
		public void g(byte[] a) { C(a); }

		/// <summary>count bytes from offset appended (the part's bytes after its leading CRLF: offset 2, length - 2).</summary>
		public void a(byte[] a, int offset, int count) { Write(a, offset, count); }
	}

	internal static partial class StringUtil2
	{
		/// <summary>The text, or "" for null (the components' setters).</summary>
		public static string T(string a) { return a ?? ""; }

		/// <summary>A number as its four big-endian bytes (SshTransport's packet sequence numbers, as SSH writes a uint32).</summary>
		public static byte[] Tx(int value) { return GJ(value, 4); }

		/// <summary>The data in one of the components' coded forms: 6 MD5, 7 SHA-1, 15 SHA-256 (CertificateHandle's fingerprint
		/// names), 8 lowercase hex (XmppClient's XEP-0078 digest, hex of SHA-1, is lowercase), 14 base64url without padding
		/// (OAuthAuthorizer's JWT parts), else HexCodec's formats 1 Base64, 2 quoted-printable, 3 URL, on one line (Pop3Client's
		/// "Basic " header is a(1, ...)).</summary>
		public static byte[] M(int format, byte[] data)
		{
			data = data ?? EmptyBytes.hmj;
			switch (format)
			{
				case 6: return System.Security.Cryptography.MD5.HashData(data);
				case 7: return System.Security.Cryptography.SHA1.HashData(data);
				case 15: return System.Security.Cryptography.SHA256.HashData(data);
				case 8: return Encoding.ASCII.GetBytes(xd(data));
				case 14: return Encoding.ASCII.GetBytes(StringUtil.EncodeBase64Url(data));
			}
			HexCodec codec = new HexCodec(null, null);
			codec.Lf(format);
			codec.SetWrapLines(false);
			codec.g(data);
			codec.LD(2);
			return codec.D();
		}

		/// <summary>The text's bytes in the charset (Gh's inverse).</summary>
		public static byte[] GL(string text, string charset) { return EncodeString(text, charset); }

		/// <summary>The charset of text bytes: told by a byte-order mark, else UTF-8 when they hold non-ASCII bytes that read
		/// as UTF-8, else none ("").</summary>
		public static string DetectCharset(byte[] data)
		{
			if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) return "UTF-8";
			if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE) return "UTF-16";
			if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF) return "UTF-16BE";
			bool high = false;
			for (int k = 0; k < data.Length && !high; k++) high = data[k] > 0x7F;
			try
			{
				new UTF8Encoding(false, true).GetString(data);
				return high ? "UTF-8" : "";
			}
			catch (DecoderFallbackException)
			{
				return "";
			}
		}
	}
}
