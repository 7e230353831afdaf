using System.Text;

namespace DataAccess
{
	/// <summary>
	/// HexCodec's instance side: a component that encodes and decodes data in one format, made with its listener
	/// and its owner's lock. The format (Lf, SetFormat, setFormat): 1 Base64 (the SMTP AUTH LOGIN exchange, CRAM-MD5's
	/// challenge, the S/MIME boundary), 2 quoted-printable (ImapClient decodes a "quoted-printable" part with 2), 3 URL
	/// (%XX; a space as %20, '*' kept, as ProfileManager's partner directory names are rewritten after it), 8 hexadecimal
	/// (LdapSession's ToHexString, its controls and TransferClient's wrapped key). The data to encode is set by g,
	/// SetDecodedData or setDecodedData, the data to decode by w(data), SetEncodedData or setEncodedData; LD, Process and
	/// convert run 1 decode or 2 encode (Y decodes: TransferClient reads w() after it), and the results are read as
	/// D/GetEncodedData/getEncodedData and w()/GetDecodedData/getDecodedData. Strict (V, SetStrict; on at the start, as
	/// its callers turn it off before decoding untrusted text) refuses a character outside the format, which is otherwise
	/// skipped (Base64, hex) or kept as written (quoted-printable, URL); Base64 lines break after 76 characters unless
	/// SetWrapLines/setLineBreaks(false) (the SMTP and CRAM-MD5 exchanges turn it off). KV and Kf are ImapClient's
	/// mailbox names encoded and decoded in IMAP's modified UTF-7 (RFC 3501 5.1.3: its utf7MailboxNames switch); a
	/// malformed name is an IOException, which ImapClient catches. MultipartMessage runs it over streams, from v to ctl,
	/// by a part's transfer encoding (MimeEntity's index: 1 quoted-printable, 2 base64, 5 uuencode): LP(ignoreInvalid)
	/// and Lj decode quoted-printable and Base64, LV finds a uuencoded body's begin line and Li decodes its lines, Kf and
	/// Lw encode quoted-printable and Base64 (the input read whole, the result written to ctl).
	/// </summary>
	internal partial class HexCodec : EmptyBytes
	{
		private int format = 1;
		private bool strict = true;
		private bool wrapLines = true;
		private byte[] decoded = EmptyBytes.hmj;
		private byte[] encoded = EmptyBytes.hmj;

		public HexCodec(object listener, object owner) : base(owner)
		{
		}

		public void Lf(int value) { format = value; }

		public void SetFormat(int value) { Lf(value); }

		public void setFormat(int value) { Lf(value); }

		public void V(bool value) { strict = value; }

		public void SetStrict(bool value) { V(value); }

		public void SetWrapLines(bool value) { wrapLines = value; }

		public void setLineBreaks(bool value) { SetWrapLines(value); }

		public void g(byte[] data) { decoded = data ?? EmptyBytes.hmj; }

		public void SetDecodedData(byte[] data) { g(data); }

		public void setDecodedData(byte[] data) { g(data); }

		public void w(byte[] data) { encoded = data ?? EmptyBytes.hmj; }

		public void SetEncodedData(byte[] data) { w(data); }

		public void setEncodedData(byte[] data) { w(data); }

		public byte[] D() { return encoded; }

		public byte[] GetEncodedData() { return D(); }

		public byte[] getEncodedData() { return D(); }

		public byte[] w() { return decoded; }

		public byte[] GetDecodedData() { return w(); }

		public byte[] getDecodedData() { return w(); }

		public void Process(int action) { LD(action); }

		public void convert(int action) { LD(action); }

		public void Y() { LD(1); }

		/// <summary>Runs an action: 1 decodes the encoded data, 2 encodes the decoded data.</summary>
		public void LD(int action)
		{
			if (action == 1)
			{
				decoded = DecodeText(encoded);
			}
			else if (action == 2)
			{
				encoded = Encoding.ASCII.GetBytes(EncodeText(decoded));
			}
			else
			{
				throw new EdiException("Unknown action: " + action);
			}
		}

		private EdiException Invalid(char c)
		{
			return new EdiException("Invalid character in encoded data: '" + c + "'.");
		}

		private string EncodeText(byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			switch (format)
			{
				case 1:
					string text = System.Convert.ToBase64String(data);
					for (int k = 0; k < text.Length; k += 76)
					{
						if (k > 0 && wrapLines)
						{
							sb.Append("\r\n");
						}
						sb.Append(text, k, System.Math.Min(76, text.Length - k));
					}
					return sb.ToString();
				case 2:
					int lineLength = 0;
					for (int k = 0; k < data.Length; k++)
					{
						byte b = data[k];
						if (b == 13 && k + 1 < data.Length && data[k + 1] == 10)
						{
							sb.Append("\r\n");
							k++;
							lineLength = 0;
							continue;
						}
						bool lineEnd = k + 1 == data.Length || data[k + 1] == 13;
						string piece = (b >= 33 && b <= 126 && b != '=') || ((b == ' ' || b == '\t') && !lineEnd) ? ((char)b).ToString() : "=" + b.ToString("X2");
						if (wrapLines && lineLength + piece.Length > 75)
						{
							sb.Append("=\r\n");
							lineLength = 0;
						}
						sb.Append(piece);
						lineLength += piece.Length;
					}
					return sb.ToString();
				case 3:
					foreach (byte b in data)
					{
						bool plain = (b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9') || b == '-' || b == '_' || b == '.' || b == '*';
						sb.Append(plain ? ((char)b).ToString() : "%" + b.ToString("X2"));
					}
					return sb.ToString();
				case 8:
					return System.Convert.ToHexString(data);
				default:
					throw new EdiException("Unsupported format: " + format);
			}
		}

		private byte[] DecodeText(byte[] data)
		{
			string text = Encoding.Latin1.GetString(data);
			System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
			switch (format)
			{
				case 1:
					StringBuilder clean = new StringBuilder();
					foreach (char c in text)
					{
						if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=')
						{
							clean.Append(c);
						}
						else if (strict && !char.IsWhiteSpace(c))
						{
							throw Invalid(c);
						}
					}
					string body = clean.ToString().TrimEnd('=');
					body = body.Substring(0, body.Length - (body.Length % 4 == 1 ? 1 : 0));
					return System.Convert.FromBase64String(body.PadRight((body.Length + 3) / 4 * 4, '='));
				case 2:
				case 3:
					char escape = format == 2 ? '=' : '%';
					for (int k = 0; k < text.Length; k++)
					{
						char c = text[k];
						if (c == escape && format == 2 && k + 1 < text.Length && (text[k + 1] == '\r' || text[k + 1] == '\n'))
						{
							// A soft line break.
							k += text[k + 1] == '\r' && k + 2 < text.Length && text[k + 2] == '\n' ? 2 : 1;
						}
						else if (c == escape && k + 2 < text.Length && System.Uri.IsHexDigit(text[k + 1]) && System.Uri.IsHexDigit(text[k + 2]))
						{
							result.Add(System.Convert.ToByte(text.Substring(k + 1, 2), 16));
							k += 2;
						}
						else if (c == escape && strict)
						{
							throw Invalid(c);
						}
						else
						{
							result.Add(format == 3 && c == '+' ? (byte)' ' : (byte)c);
						}
					}
					return result.ToArray();
				case 8:
					int high = -1;
					foreach (char c in text)
					{
						if (!System.Uri.IsHexDigit(c))
						{
							if (strict && !char.IsWhiteSpace(c))
							{
								throw Invalid(c);
							}
							continue;
						}
						int digit = System.Uri.FromHex(c);
						if (high < 0)
						{
							high = digit;
						}
						else
						{
							result.Add((byte)(high * 16 + digit));
							high = -1;
						}
					}
					return result.ToArray();
				default:
					throw new EdiException("Unsupported format: " + format);
			}
		}

		public string KV(string name)
		{
			StringBuilder sb = new StringBuilder();
			for (int k = 0; k < name.Length;)
			{
				if (name[k] >= 0x20 && name[k] <= 0x7e)
				{
					sb.Append(name[k] == '&' ? "&-" : name[k].ToString());
					k++;
					continue;
				}
				int end = k;
				while (end < name.Length && (name[end] < 0x20 || name[end] > 0x7e))
				{
					end++;
				}
				byte[] utf16 = Encoding.BigEndianUnicode.GetBytes(name.Substring(k, end - k));
				sb.Append('&').Append(System.Convert.ToBase64String(utf16).TrimEnd('=').Replace('/', ',')).Append('-');
				k = end;
			}
			return sb.ToString();
		}

		public string Kf(string name)
		{
			StringBuilder sb = new StringBuilder();
			for (int k = 0; k < name.Length; k++)
			{
				if (name[k] != '&')
				{
					sb.Append(name[k]);
					continue;
				}
				int end = name.IndexOf('-', k + 1);
				if (end < 0)
				{
					throw new System.IO.IOException("Unterminated modified UTF-7 sequence in \"" + name + "\".");
				}
				string run = name.Substring(k + 1, end - k - 1).Replace(',', '/');
				try
				{
					sb.Append(run.Length == 0 ? "&" : Encoding.BigEndianUnicode.GetString(System.Convert.FromBase64String(run.PadRight((run.Length + 3) / 4 * 4, '='))));
				}
				catch (System.FormatException ex)
				{
					throw new System.IO.IOException("Invalid modified UTF-7 sequence in \"" + name + "\".", ex);
				}
				k = end;
			}
			return sb.ToString();
		}

		/// <summary>The input and output streams of MultipartMessage's part decode and encode.</summary>
		public DataStream v;

		public DataStream ctl;

		private byte[] uuencoded = EmptyBytes.hmj;

		private byte[] ReadInput()
		{
			System.IO.MemoryStream all = new System.IO.MemoryStream();
			byte[] buffer = new byte[65536];
			int n;
			while ((n = v.Read(buffer)) > 0)
			{
				all.Write(buffer, 0, n);
			}
			return all.ToArray();
		}

		private void Run(int streamFormat, int action, bool streamStrict)
		{
			int savedFormat = format;
			bool savedStrict = strict;
			format = streamFormat;
			strict = streamStrict;
			try
			{
				byte[] input = ReadInput();
				byte[] output = action == 1 ? DecodeText(input) : Encoding.ASCII.GetBytes(EncodeText(input));
				ctl.Nu(output, 0, output.Length);
			}
			finally
			{
				format = savedFormat;
				strict = savedStrict;
			}
		}

		public void LP(bool ignoreInvalid) { Run(2, 1, !ignoreInvalid); }

		public void Lj() { Run(1, 1, strict); }

		public void Kf() { Run(2, 2, strict); }

		public void Lw() { Run(1, 2, strict); }

		public void LV()
		{
			string text = Encoding.Latin1.GetString(ReadInput());
			int begin = text.StartsWith("begin ", System.StringComparison.Ordinal) ? 0 : text.IndexOf("\nbegin ", System.StringComparison.Ordinal) + 1;
			int body = begin > 0 || text.StartsWith("begin ", System.StringComparison.Ordinal) ? text.IndexOf('\n', begin) + 1 : 0;
			uuencoded = Encoding.Latin1.GetBytes(body > 0 ? text.Substring(body) : text);
		}

		public void Li()
		{
			System.IO.MemoryStream output = new System.IO.MemoryStream();
			foreach (string raw in Encoding.Latin1.GetString(uuencoded).Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				if (line.Length == 0 || line.StartsWith("end", System.StringComparison.Ordinal))
				{
					break;
				}
				int length = (line[0] - 32) & 63;
				if (length == 0)
				{
					break;
				}
				for (int k = 1; length > 0; k += 4)
				{
					int[] six = new int[4];
					for (int j = 0; j < 4; j++)
					{
						six[j] = k + j < line.Length ? (line[k + j] - 32) & 63 : 0;
					}
					byte[] three = { (byte)(six[0] << 2 | six[1] >> 4), (byte)(six[1] << 4 | six[2] >> 2), (byte)(six[2] << 6 | six[3]) };
					output.Write(three, 0, System.Math.Min(3, length));
					length -= 3;
				}
			}
			uuencoded = EmptyBytes.hmj;
			ctl.Nu(output.ToArray(), 0, (int)output.Length);
		}
	}
}
