using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// A MIME part of an ebMS/AS4 message as SoapSecurityProcessor reads it (no part holds a twin; 087's MimePart is
	/// MimeParser's different one): its headers (AddHeaderLine from EbmsHelper.g; LD/GetContentType, GetDispositionFilename,
	/// GetContentLocation, S the Content-ID test), its body written in blocks (Y) into a MimePartData under the temp
	/// folder (f(folder)), marked read (i(true), f()), and the WS-Security SwA 1.1 steps over it: the attachment
	/// transform (LV, M()) and digest (Lf, i(digest, ...)), decryption (Lg the EncryptedData Type, i(key, algorithm, ...)).
	/// </summary>
	internal sealed class MimePart
	{
		private const string SwA = "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#";
		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		private MimePartData data = new MimePartData("", "");
		private bool complete;
		private string digestName = "sha1";
		private string transform = "";
		private string dataType = "";
		private bool decrypting;

		// A header line "Name: value"; a first line that is no header is the Content-Type value (LoadBoundaryParts)
		public bool AddHeaderLine(string line)
		{
			if (string.IsNullOrEmpty(line))
			{
				return false;
			}
			int colon = line.IndexOf(':');
			string name = colon > 0 ? line.Substring(0, colon) : "";
			if (name.Length == 0 || !name.All(c => char.IsLetterOrDigit(c) || c == '-'))
			{
				if (headers.Count > 0)
				{
					return false;
				}
				headers.Add(new KeyValuePair<string, string>("Content-Type", line.Trim()));
				return true;
			}
			headers.Add(new KeyValuePair<string, string>(name, line.Substring(colon + 1).Trim()));
			return true;
		}

		private string Header(string name)
		{
			foreach (var header in headers)
			{
				if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					return header.Value;
				}
			}
			return "";
		}

		private void SetHeader(string name, string value)
		{
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		// LoadBoundaryParts' entity.f(folder): the body is kept in a temporary file of that folder (in memory when "")
		public void f(string folder)
		{
			data.Dispose();
			data = new MimePartData(folder, "");
		}

		// Whether the body has been read
		public bool f() { return complete; }

		public void i(bool value) { complete = value; }

		// CopyPartContent's end of the body: the data is rewound for reading
		public void E() { data.Rewind(); }

		// A block of the body
		public void Y(byte[] buffer, int offset, int count) { data.Write(buffer, offset, count); }

		// The Content-ID test: id with or without its angle brackets
		public bool S(string id)
		{
			return Strip(Header("Content-ID")) == Strip(id ?? "");
		}

		private static string Strip(string id)
		{
			return id.StartsWith("<", StringComparison.Ordinal) && id.EndsWith(">", StringComparison.Ordinal) ? id.Substring(1, id.Length - 2) : id;
		}

		// The Content-Type value with its parameters
		public void LD(ByteBuffer2 output) { output.M(Header("Content-Type")); }

		public void GetContentType(ByteBuffer2 output) { LD(output); }

		// The decrypted attachment's MimeType becomes its Content-Type
		public void M(string mimeType) { SetHeader("Content-Type", mimeType); }

		// The filename parameter of Content-Disposition
		public void GetDispositionFilename(ByteBuffer2 output)
		{
			var parameters = OptionPair.ParseParameters(Header("Content-Disposition"));
			for (int i = 0; i < parameters.Count; i++)
			{
				var parameter = (OptionPair)parameters[i];
				if (parameter.MatchesKey("filename"))
				{
					output.M(HeaderParser2.S(parameter.GetValue()));
				}
			}
		}

		public void GetContentLocation(ByteBuffer2 output) { output.M(Header("Content-Location")); }

		public MimePartData GetData() { return data; }

		// The body with its Content-Transfer-Encoding undone
		public byte[] GetContent()
		{
			byte[] raw = data.ToArray();
			return string.Equals(Header("Content-Transfer-Encoding"), "base64", StringComparison.OrdinalIgnoreCase) ? StringUtil2.C(Encoding.ASCII.GetString(raw)) : raw;
		}

		// ParseMessage: the root part's body appended to the message
		public void La(ByteBuilder message) { message.C(GetContent()); }

		public void C() { data.Dispose(); }

		// The Reference's DigestMethod (the name after '#': sha1, sha256, ...) and Transform
		public void Lf(string name) { digestName = name; }

		public void LV(string uri) { transform = uri; }

		public string M() { return transform; }

		// EncryptedData's Type (SwA Attachment-Content-Only or Attachment-Complete)
		public void Lg(string type) { dataType = type ?? ""; }

		// DecryptElement sets it before the decryption; kept, not read: no caller or twin tells what it changes
		public void LS(bool value) { decrypting = value; }

		private bool IsXml()
		{
			string type = Header("Content-Type").Split(';')[0].Trim().ToLowerInvariant();
			return type == "text/xml" || type == "application/xml" || type.EndsWith("+xml", StringComparison.Ordinal);
		}

		/// <summary>
		/// SwA 1.1's MIME header canonicalization for the Attachment-Complete transform: Content-Description,
		/// -Disposition, -ID, -Location and -Type, in that order, "Name: value" CRLF each, values unfolded and trimmed.
		/// </summary>
		public void a(ByteBuffer2 output)
		{
			output.l();
			if (!transform.EndsWith("Attachment-Complete-Signature-Transform", StringComparison.Ordinal))
			{
				return;
			}
			foreach (string name in new[] { "Content-Description", "Content-Disposition", "Content-ID", "Content-Location", "Content-Type" })
			{
				string value = Header(name);
				if (value.Length > 0)
				{
					output.x(name + ": " + value + "\r\n");
				}
			}
			output.x("\r\n");
		}

		// The content as the transform digests it: XML by exclusive C14N, other text with CRLF line ends, else as is
		private byte[] CanonicalContent(byte[] content)
		{
			if (IsXml())
			{
				return Encoding.UTF8.GetBytes(EbmsHelper.x(Encoding.UTF8.GetString(content), "/*", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false));
			}
			if (Header("Content-Type").StartsWith("text/", StringComparison.OrdinalIgnoreCase))
			{
				return Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(content).Replace("\r\n", "\n").Replace("\n", "\r\n"));
			}
			return content;
		}

		// The transformed part (headers, then content; raw: no canonicalization) into the builder, and a stream over it
		// (VerifySignature's log); source and keepHeaders are not read: no caller or twin tells what they change
		public DataStream Y(bool raw, MimePartData source, ByteBuilder output, bool keepHeaders)
		{
			var head = new ByteBuffer2();
			a(head);
			output.C(head.M());
			output.C(raw ? GetContent() : CanonicalContent(GetContent()));
			return new DataStream(new MemoryStream(output.g()));
		}

		/// <summary>
		/// The reference digest of the transformed part into digest; when the content was canonicalized, the digest of the
		/// content as received into plain too (VerifySignature accepts either). raw skips the canonicalization; keepHeaders
		/// (VerifySignature passes !checkRevocation) is not read: no caller or twin tells what it changes.
		/// </summary>
		public void i(ByteBuffer2 digest, bool raw, ByteBuffer2 plain, bool keepHeaders)
		{
			var head = new ByteBuffer2();
			a(head);
			byte[] content = GetContent();
			byte[] canonical = raw ? content : CanonicalContent(content);
			digest.b(EbmsHelper.Digest(head.M().Concat(canonical).ToArray(), digestName));
			if (!canonical.SequenceEqual(content))
			{
				plain.b(EbmsHelper.Digest(head.M().Concat(content).ToArray(), digestName));
			}
		}

		/// <summary>
		/// DecryptElement's CipherReference: the body decrypted with the data key. For Attachment-Complete the plain text
		/// begins with the part's MIME headers, which replace the received ones.
		/// </summary>
		public void i(DigestState key, string algorithm, ByteBuffer2 boundary)
		{
			byte[] plain = EbmsHelper.Decrypt(GetContent(), algorithm, key.i());
			if (dataType.EndsWith("Attachment-Complete", StringComparison.Ordinal))
			{
				int end = IndexOf(plain, EmptyBytes.e);
				if (end >= 0)
				{
					headers.Clear();
					EbmsHelper.g(this, plain.AsSpan(0, end).ToArray(), new TextCodec());
					plain = plain.AsSpan(end + EmptyBytes.e.Length).ToArray();
				}
			}
			headers.RemoveAll(h => string.Equals(h.Key, "Content-Transfer-Encoding", StringComparison.OrdinalIgnoreCase));
			data.Dispose();
			data = new MimePartData(data.Folder, "");
			data.Write(plain, 0, plain.Length);
			data.Rewind();
		}

		private static int IndexOf(byte[] data, byte[] pattern)
		{
			for (int i = 0; i + pattern.Length <= data.Length; i++)
			{
				if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern))
				{
					return i;
				}
			}
			return -1;
		}
	}

	/// <summary>
	/// The body of a MimePart: a temporary file in the folder (TempPath; in memory when the folder is ""), written in
	/// blocks, then rewound and read as a stream (EbmsEdiComponent's payload).
	/// </summary>
	internal sealed class MimePartData : IDisposable
	{
		private Stream stream;
		private string path;

		public string Folder { get; }

		private readonly string name;

		public MimePartData(string folder, string name)
		{
			Folder = folder ?? "";
			this.name = name;
		}

		// The file (or memory) is made at the first write or read, so a MimePartData never written leaves no file
		private Stream Open()
		{
			if (stream == null)
			{
				if (Folder.Length == 0)
				{
					stream = new MemoryStream();
				}
				else
				{
					path = Path.Combine(Folder, string.IsNullOrEmpty(name) ? Path.GetRandomFileName() : name);
					stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
				}
			}
			return stream;
		}

		public void Write(byte[] buffer, int offset, int count) { Open().Write(buffer, offset, count); }

		public void Rewind() { Open().Position = 0; }

		public DataStream GetStream() { return new DataStream(Open()); }

		public byte[] ToArray()
		{
			Stream data = Open();
			long position = data.Position;
			data.Position = 0;
			var copy = new MemoryStream();
			data.CopyTo(copy);
			data.Position = position;
			return copy.ToArray();
		}

		public void Dispose()
		{
			stream?.Dispose();
			stream = null;
			if (path != null && File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}
}
