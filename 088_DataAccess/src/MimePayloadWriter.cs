using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	// AS2Receiver's sink of a received MIME entity (its plain payload, its certificate exchange, and CmsStreamFilter's content
	// once decrypted, decompressed and verified): the body written to it is kept; on Close its Content-Transfer-Encoding
	// (base64, quoted-printable) is undone and, when a directory is given, the content is stored there under the
	// Content-Disposition file name made unique (AS2Receiver.BuildUniqueFilePath), AS2Receiver's ReservedHookA told of an
	// empty, illegal or duplicate name first. headersInBody: the written bytes start with the entity's own headers (the
	// decrypted inner entity), else the headers are the given ones. The raw bytes also go to the payload log, the decoded
	// content to encodedCopy (AS2Receiver's ediData.GetEncodedContent()) when set.
	internal sealed class MimePayloadWriter : DataStream
	{
		private readonly string directory;
		private string headers;
		private readonly bool headersInBody;
		private readonly DataStream log;
		private readonly DataStream encodedCopy;
		private readonly AS2Receiver owner;
		private readonly MemoryStream body = new MemoryStream();
		private bool closed;
		private byte[] data = EmptyBytes.hmj;
		private string outputFile = "";
		private string contentType = "";
		private string fileName = "";
		private bool decodeQuotedPrintable = true;

		public MimePayloadWriter(string directory, string headers, bool headersInBody, DataStream log, DataStream encodedCopy, AS2Receiver owner)
		{
			this.directory = directory ?? "";
			this.headers = headers ?? "";
			this.headersInBody = headersInBody;
			this.log = log;
			this.encodedCopy = encodedCopy;
			this.owner = owner;
		}

		// CmsStreamFilter's SetDecodeQuotedPrintable, passed on
		public void SetDecodeQuotedPrintable(bool value) { decodeQuotedPrintable = value; }

		public override void Write(byte[] buffer, int offset, int count)
		{
			body.Write(buffer, offset, count);
			if (log != null)
			{
				log.Write(buffer, offset, count);
			}
		}

		public override void WriteByte(int value) { Write(new byte[] { (byte)value }, 0, 1); }

		public override void Flush() { }

		public override void Close()
		{
			if (closed)
			{
				return;
			}
			closed = true;
			if (log != null)
			{
				log.Close();
			}
			byte[] raw = body.ToArray();
			if (headersInBody)
			{
				int end = CmsStreamFilter.HeaderEnd(raw);
				if (end >= 0)
				{
					headers = Encoding.ASCII.GetString(raw, 0, end);
					raw = CmsStreamFilter.Tail(raw, end + 4);
				}
			}
			ObjectList3 list = new ObjectList3();
			HeaderParser2.ParseHeaders(list, headers);
			contentType = CmsMessage.GetHeaderValue(list, "Content-Type") ?? "";
			string encoding = (CmsMessage.GetHeaderValue(list, "Content-Transfer-Encoding") ?? "").Trim().ToLowerInvariant();
			data = encoding == "base64" ? Convert.FromBase64String(Encoding.ASCII.GetString(raw))
				: encoding == "quoted-printable" && decodeQuotedPrintable ? DecodeQuotedPrintable(raw) : raw;
			if (encodedCopy != null)
			{
				encodedCopy.Write(data, 0, data.Length);
			}
			string disposition = CmsMessage.GetHeaderValue(list, "Content-Disposition") ?? "";
			fileName = OptionPair.FindValue(OptionPair.ParseParameters(disposition), "filename") ?? "";
			if (directory.Length == 0)
			{
				return;
			}
			string plain = Path.GetFileName(fileName.Replace('\\', '/'));
			bool isEmpty = fileName.Length == 0;
			bool isIllegal = !isEmpty && (plain != fileName || plain == "." || plain == ".." || plain.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0);
			try
			{
				outputFile = AS2Receiver.BuildUniqueFilePath(directory, isIllegal ? "" : plain, "_" + StringUtil2.NewUniqueId() + ".dat");
				bool isDuplicate = !isEmpty && !isIllegal && !outputFile.Equals(Path.Combine(directory, plain));
				if (owner != null)
				{
					owner.ReservedHookA(fileName, outputFile, isEmpty, isIllegal, isDuplicate);
				}
				File.WriteAllBytes(outputFile, data);
			}
			catch (IOException ex)
			{
				throw new EdiException(ex, 304, ex.Message);
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new EdiException(ex, 304, ex.Message);
			}
		}

		public string GetOutputFile() { return outputFile; }
		public byte[] GetData() { return data; }
		public string GetContentType() { return contentType; }
		public string GetFileName() { return fileName; }
		public string GetHeaders() { return headers; }

		// RFC 2045 quoted-printable: "=XX" a byte, "=" at a line's end a soft break
		private static byte[] DecodeQuotedPrintable(byte[] raw)
		{
			MemoryStream result = new MemoryStream(raw.Length);
			for (int k = 0; k < raw.Length; k++)
			{
				if (raw[k] == '=' && k + 2 < raw.Length && raw[k + 1] == '\r' && raw[k + 2] == '\n')
				{
					k += 2;
				}
				else if (raw[k] == '=' && k + 1 < raw.Length && raw[k + 1] == '\n')
				{
					k += 1;
				}
				else if (raw[k] == '=' && k + 2 < raw.Length && Uri.IsHexDigit((char)raw[k + 1]) && Uri.IsHexDigit((char)raw[k + 2]))
				{
					result.WriteByte(Convert.ToByte(Encoding.ASCII.GetString(raw, k + 1, 2), 16));
					k += 2;
				}
				else
				{
					result.WriteByte(raw[k]);
				}
			}
			return result.ToArray();
		}
	}

	// AS2Receiver's payload log: what is written goes to the target stream when there is one and to the log under the suffix
	// (LogFileWriter.WriteFile, ".dat")
	internal sealed class PayloadLogStream : DataStream
	{
		private readonly DataStream target;
		private readonly LogFileWriter log;
		private readonly string suffix;

		public PayloadLogStream(DataStream target, LogFileWriter log, string suffix)
		{
			this.target = target;
			this.log = log;
			this.suffix = suffix;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (target != null)
			{
				target.Write(buffer, offset, count);
			}
			if (log != null)
			{
				log.WriteFile(suffix, buffer, offset, count);
			}
		}

		public override void WriteByte(int value) { Write(new byte[] { (byte)value }, 0, 1); }

		public override void Flush() { }

		public override void Close()
		{
			if (target != null)
			{
				target.Close();
			}
		}
	}
}
