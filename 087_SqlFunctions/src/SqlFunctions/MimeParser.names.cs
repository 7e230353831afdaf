using System;
using System.IO;
using System.Text;

namespace SqlFunctions
{
	internal abstract partial class JsonReaderBase
	{
		// the charset's name as SetEncoding was given it ("" while none is set)
		private string charsetName = "";

		// 088's ConnectionBase.TextEncoder.w(): the component's charset by name, "" while none is set (MimeParser reads a
		// file name in it, else as UTF-8)
		public string GetCharset() { return charsetName; }

		// 088's ConnectionBase.GetOrSetOption: MimeParser's settings, in the chain after ReadOrWriteProperty; the base hands
		// an unknown one on
		protected internal virtual string GetOption(ConfigItem item) { return this.MB(item); }
	}

	/// <summary>ConfigItem under MimeParser's further names (088's SettingRequest.p and a).</summary>
	internal static class ConfigItemMimeNames
	{
		// AlternateCharsetNames: the value as given
		public static string a(this ConfigItem item) { return item.GetValue(); }

		// PartsOffset[i], PartsLength[i]: the bracketed index
		public static int n(this ConfigItem item) { return item.GetIndex(); }
	}

	/// <summary>
	/// The codec's stream side that MimeParser decodes a part with, like 088's HexCodec (the same calls at the same places of
	/// 088's MultipartMessage): the input bkh (v) is read whole and decoded into the output bki (ctl) by the part's transfer
	/// encoding: gw quoted-printable (LP), aM Base64 (Lj), aH finds a uuencoded body's begin line (LV) and @as decodes its
	/// lines (Li).
	/// </summary>
	internal sealed partial class Asn1Writer
	{
		// 088's HexCodec.v: the input of a part's decode
		public IDataStream bkh;

		// 088's HexCodec.ctl: the output of a part's decode
		public IDataStream bki;

		private byte[] uuencoded = ChannelBase.N;

		private byte[] ReadInput()
		{
			MemoryStream all = new MemoryStream();
			byte[] buffer = new byte[65536];
			int n;
			while ((n = bkh.xW(buffer)) > 0)
			{
				all.Write(buffer, 0, n);
			}
			return all.ToArray();
		}

		private void WriteOutput(byte[] data)
		{
			bki.yp(data, 0, data.Length);
		}

		// 088's HexCodec.LP: quoted-printable; "=" before a line break is a soft break, "=XX" a byte, any other "=" is refused
		// unless ignoreInvalid keeps it as written
		public void gw(bool ignoreInvalid)
		{
			string text = Encoding.Latin1.GetString(ReadInput());
			MemoryStream result = new MemoryStream();
			for (int k = 0; k < text.Length; k++)
			{
				char c = text[k];
				if (c == '=' && k + 1 < text.Length && (text[k + 1] == '\r' || text[k + 1] == '\n'))
				{
					k += text[k + 1] == '\r' && k + 2 < text.Length && text[k + 2] == '\n' ? 2 : 1;
				}
				else if (c == '=' && k + 2 < text.Length && Uri.IsHexDigit(text[k + 1]) && Uri.IsHexDigit(text[k + 2]))
				{
					result.WriteByte(Convert.ToByte(text.Substring(k + 1, 2), 16));
					k += 2;
				}
				else if (c == '=' && !ignoreInvalid)
				{
					throw new CngException("Invalid character in encoded data: '='.");
				}
				else
				{
					result.WriteByte((byte)c);
				}
			}
			WriteOutput(result.ToArray());
		}

		// 088's HexCodec.Lj: Base64; characters outside the alphabet (line breaks) are skipped
		public void aM()
		{
			StringBuilder clean = new StringBuilder();
			foreach (char c in Encoding.Latin1.GetString(ReadInput()))
			{
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/')
				{
					clean.Append(c);
				}
			}
			string body = clean.ToString();
			body = body.Substring(0, body.Length - (body.Length % 4 == 1 ? 1 : 0));
			WriteOutput(Convert.FromBase64String(body.PadRight((body.Length + 3) / 4 * 4, '=')));
		}

		// 088's HexCodec.LV: the uuencoded lines after the "begin" line (all of them when there is none)
		public void aH()
		{
			string text = Encoding.Latin1.GetString(ReadInput());
			int begin = text.StartsWith("begin ", StringComparison.Ordinal) ? 0 : text.IndexOf("\nbegin ", StringComparison.Ordinal) + 1;
			int body = begin > 0 || text.StartsWith("begin ", StringComparison.Ordinal) ? text.IndexOf('\n', begin) + 1 : 0;
			uuencoded = Encoding.Latin1.GetBytes(body > 0 ? text.Substring(body) : text);
		}

		// 088's HexCodec.Li: decodes the uuencoded lines up to "end" or an empty one
		public void @as()
		{
			MemoryStream output = new MemoryStream();
			foreach (string raw in Encoding.Latin1.GetString(uuencoded).Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				int length = line.Length == 0 || line.StartsWith("end", StringComparison.Ordinal) ? 0 : (line[0] - 32) & 63;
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
					output.Write(three, 0, Math.Min(3, length));
					length -= 3;
				}
			}
			uuencoded = ChannelBase.N;
			WriteOutput(output.ToArray());
		}
	}

	internal abstract partial class IDataStream
	{
		// MimeParser's and SymmetricCipher's write: count bytes from offset (088's DataStream.Nu); only output kinds write
		public virtual void yp(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException(GetType().Name + " is not written.");
		}

		// 088's DataStream.Read(buffer): up to the buffer's length, 0 at the end
		public int xW(byte[] buffer) { return Read(buffer); }

		// 088's DataStream.uP: the position
		public int tB() { return StreamPosition(); }
	}

	internal partial class FileWriteStream
	{
		// 088's FileByteStream(TempFile): the output to that file
		public FileWriteStream(JsonDocument file) : this(file.v()) { }

		public override void yp(byte[] buffer, int offset, int count) { this.output.Write(buffer, offset, count); }
	}

	internal sealed partial class MemoryWriteStream
	{
		// 088's MemoryOutputStream.T: the bytes written
		public byte[] j() { return ToArray(); }
	}

	/// <summary>MimeParser's file input (088's BufferedWriter over FileReadStream2): the stream's reads handed on.</summary>
	internal sealed class ReadStream : IDataStream
	{
		private readonly IDataStream source;

		public ReadStream(IDataStream source) { this.source = source; }

		public override int ReadByte() { return source.ReadByte(); }

		public override int Read(byte[] buffer, int offset, int count) { return source.Read(buffer, offset, count); }

		public override void Close() { source.Close(); }
	}

	/// <summary>MimeParser's file output (088's BufferedStream over FileByteStream): the stream's writes handed on.</summary>
	internal sealed class WriteStream : IDataStream
	{
		private readonly IDataStream target;

		public WriteStream(IDataStream target) { this.target = target; }

		public override int ReadByte() { return target.ReadByte(); }

		public override int Read(byte[] buffer, int offset, int count) { return target.Read(buffer, offset, count); }

		public override void yp(byte[] buffer, int offset, int count) { target.yp(buffer, offset, count); }

		public override void Close() { target.Close(); }
	}

	internal sealed partial class JsonDocument
	{
		// 088's TempFile.p(folder) (CreateTemp): a new empty file of a unique name in the folder (the temporary folder when
		// none is given)
		public static JsonDocument P(string folder)
		{
			string file = Path.Combine(string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder, Path.GetRandomFileName());
			File.WriteAllBytes(file, new byte[0]);
			return new JsonDocument(file);
		}

		// 088's TempFile.Pw: the full path
		public string v() { return Path.GetFullPath(this.path); }
	}

	internal sealed partial class PathSegmentList
	{
		// MimeParser.SetMaxParts (088's ObjectList3 truncate): keeps the first count items
		public void j(int count) { items.RemoveRange(count, items.Count - count); }
	}

	internal static partial class ByteUtility
	{
		// MimeParser (088's StringUtil2.Gh): the text of bytes in the named charset
		public static string Qo(byte[] data, string charset) { return Encoding.GetEncoding(charset).GetString(data); }
	}
}
