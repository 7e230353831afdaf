using System.Text;
using System.Text.RegularExpressions;

namespace DataAccess
{
	/// <summary>
	/// TextCodec (held by no part): a component's text codec, the field TextEncoder of ConnectionBase (090's twins
	/// call it as the field j of their base ConfigBase, also through a cast to it). Texts go to bytes and back in the component's charset (S,
	/// getBytes, DecodeBase64; i, x), Latin-1 while none is set (LdapSession: before version 3 the "other" encoding, xh,
	/// with GetCharset giving w()). The charset is read under each caller's name (g, w, U, GetCharset) and set by D/C
	/// (ImapClient's mode 0/1: none or ISO-2022-JP; Pop3Client's charset setting before each action); T sets the one that
	/// a() goes back to (XmppClient and TransferClient set both to UTF-8 when made; Pop3Client calls a() then C(charset)
	/// before each action); o takes the charset of a Content-Type value (Pop3Client hands it to the message text next).
	/// Y decodes the RFC 2047 encoded words of a header value (Pop3Client's and ImapClient's AutoDecodeHeaders); p and
	/// FoldHeader fold a header line at a width, FoldAddressHeader an address list after its commas (RFC 5322 2.2.3).
	/// </summary>
	internal sealed class TextCodec
	{
		private static readonly Regex EncodedWord = new Regex(@"=\?([^?\s]+)\?([BbQq])\?([^?\s]*)\?=(?:[ \t\r\n]+(?==\?[^?\s]+\?[BbQq]\?[^?\s]*\?=))?");
		private static readonly Regex CharsetParameter = new Regex(@"charset\s*=\s*""?([^"";\s]+)", RegexOptions.IgnoreCase);

		static TextCodec()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		private string charset = "";
		private string initialCharset = "";

		public void D(string name) { charset = name ?? ""; }

		public void C(string name) { D(name); }

		public void T(string name) { initialCharset = name ?? ""; }

		public void a() { charset = initialCharset; }

		public string g() { return charset; }

		public string w() { return charset; }

		public string U() { return charset; }

		public string GetCharset() { return charset; }

		public void o(string contentType)
		{
			Match m = CharsetParameter.Match(contentType ?? "");
			if (m.Success)
			{
				charset = m.Groups[1].Value;
			}
		}

		private static Encoding Resolve(string name)
		{
			try
			{
				return string.IsNullOrEmpty(name) ? Encoding.Latin1 : Encoding.GetEncoding(name);
			}
			catch (System.ArgumentException ex)
			{
				throw new EdiException(ex);
			}
		}

		public byte[] S(string text) { return Resolve(charset).GetBytes(text ?? ""); }

		public byte[] getBytes(string text) { return S(text); }

		/// <summary>The message text's bytes (the SMTP component's GetMessageBytes: its GetMessageText decodes them back with GetCharset()).</summary>
		public byte[] DecodeBase64(string text) { return S(text); }

		public string i(byte[] data) { return x(data, 0, data.Length); }

		public string x(byte[] data, int offset, int count) { return Resolve(charset).GetString(data, offset, count); }

		/// <summary>A header value with its encoded words (=?charset?B|Q?text?=) decoded; the space between two of them is dropped.</summary>
		public string Y(string value)
		{
			if (value == null || value.IndexOf("=?", System.StringComparison.Ordinal) < 0)
			{
				return value;
			}
			return EncodedWord.Replace(value, m =>
			{
				try
				{
					string name = m.Groups[1].Value;
					int language = name.IndexOf('*');
					Encoding encoding = Encoding.GetEncoding(language < 0 ? name : name.Substring(0, language));
					string text = m.Groups[3].Value;
					if (char.ToUpperInvariant(m.Groups[2].Value[0]) == 'B')
					{
						return encoding.GetString(System.Convert.FromBase64String(text));
					}
					System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
					for (int k = 0; k < text.Length; k++)
					{
						if (text[k] == '=' && k + 2 < text.Length && System.Uri.IsHexDigit(text[k + 1]) && System.Uri.IsHexDigit(text[k + 2]))
						{
							bytes.Add(System.Convert.ToByte(text.Substring(k + 1, 2), 16));
							k += 2;
						}
						else
						{
							bytes.Add(text[k] == '_' ? (byte)' ' : (byte)text[k]);
						}
					}
					return encoding.GetString(bytes.ToArray());
				}
				catch (System.Exception)
				{
					// An unknown charset or a malformed word stays as written.
					return m.Value;
				}
			});
		}

		public string p(string name, string value, int width) { return FoldHeader(name + value, width); }

		/// <summary>Breaks a header line longer than width before the last space or tab that keeps a piece within it.</summary>
		public string FoldHeader(string line, int width)
		{
			char[] space = { ' ', '\t' };
			StringBuilder sb = new StringBuilder();
			int start = 0;
			while (line.Length - start > width)
			{
				int cut = line.LastIndexOfAny(space, start + width, width);
				if (cut <= start)
				{
					cut = line.IndexOfAny(space, start + width);
					if (cut < 0)
					{
						break;
					}
				}
				sb.Append(line, start, cut - start).Append("\r\n");
				start = cut;
			}
			return sb.Append(line, start, line.Length - start).ToString();
		}

		/// <summary>An address list after its name, a line broken after a comma where the next address would pass width
		/// (commas inside quotes or angle brackets belong to the address).</summary>
		public string FoldAddressHeader(string name, string value, int width)
		{
			System.Collections.Generic.List<string> addresses = new System.Collections.Generic.List<string>();
			bool quoted = false;
			int depth = 0, from = 0;
			value = value ?? "";
			for (int k = 0; k <= value.Length; k++)
			{
				char c = k < value.Length ? value[k] : ',';
				if (c == '"') quoted = !quoted;
				else if (!quoted && c == '<') depth++;
				else if (!quoted && c == '>' && depth > 0) depth--;
				else if (c == ',' && (!quoted && depth == 0 || k == value.Length))
				{
					string address = value.Substring(from, k - from).Trim();
					if (address.Length > 0) addresses.Add(address);
					from = k + 1;
				}
			}
			StringBuilder sb = new StringBuilder(name);
			int lineLength = name.Length;
			for (int k = 0; k < addresses.Count; k++)
			{
				if (k > 0 && lineLength + 2 + addresses[k].Length > width)
				{
					sb.Append(",\r\n ");
					lineLength = 1;
				}
				else if (k > 0)
				{
					sb.Append(", ");
					lineLength += 2;
				}
				sb.Append(addresses[k]);
				lineLength += addresses[k].Length;
			}
			return sb.ToString();
		}
	}

	internal partial class ConnectionBase
	{
		/// <summary>The component's text codec (see TextCodec; MultipartMessage and the ChannelBase components use it).</summary>
		protected internal readonly TextCodec TextEncoder = new TextCodec();

		/// <summary>The charset of the component's texts (LdapSession's override gives UTF-8 from version 3 on).</summary>
		public virtual string GetCharset() { return TextEncoder.GetCharset(); }
	}
}
