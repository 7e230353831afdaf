using System.IO;
using Org.BouncyCastle.Cms;

namespace DataAccess
{
	// The CMS filter as OftpSession (readable names) and OftpSession2 (short names, the same calls at the same places) run a
	// received file through it: made with the log context, the lock and the stream the plain content goes to; the file's
	// bytes come as blocks (EngineOutputStream's f, the last with end set) or whole from a stream (ProcessHeader, whose header
	// names the content's type), and are decrypted, decompressed and verified, in the reverse of OFTP's sign, compress,
	// encrypt (CmsMessage.Oftp.cs does the decryption and the verification).
	internal partial class CmsStreamFilter
	{
		private readonly IProtocolContext context;
		private readonly object syncRoot;
		private readonly DataStream output;
		private readonly MemoryStream received = new MemoryStream();
		private readonly ObjectList3 signerCertificates = new ObjectList3();
		private object engineContext;
		private CertificateHandle certificate;
		private CertificateHandle secondaryCertificate;
		private bool decrypt;
		private bool decompress;
		private bool verify;
		private bool parseHeaders = true;

		public CmsStreamFilter(IProtocolContext context, object syncRoot, DataStream output) : this(context, syncRoot, output, true)
		{
		}

		// OftpSession2 and AS2Sender pass true where OftpSession passes nothing; nothing tells what false would change
		public CmsStreamFilter(IProtocolContext context, object syncRoot, DataStream output, bool flag)
		{
			this.context = context;
			this.syncRoot = syncRoot;
			this.output = output;
		}

		// OftpSession: its session's GetEngineContext() (OftpSession2: rL(um())), kept; nothing in the repo reads it
		public void SetEngineContext(object value) { engineContext = value; }
		public void rL(object value) { SetEngineContext(value); }

		// OftpSession: which layers to undo (OftpSession2: a, o, ic)
		public void SetDecrypt(bool value) { decrypt = value; }
		public void a(bool value) { SetDecrypt(value); }
		public void SetDecompress(bool value) { decompress = value; }
		public void o(bool value) { SetDecompress(value); }
		public void SetVerify(bool value) { verify = value; }
		public void ic(bool value) { SetVerify(value); }

		// OftpSession: the own certificate and the one holding the private key (OftpSession2: q, V), as CmsMessage's
		public void SetCertificate(CertificateHandle value) { certificate = value; }
		public void q(CertificateHandle value) { SetCertificate(value); }
		public void SetSecondaryCertificate(CertificateHandle value) { secondaryCertificate = value; }
		public void V(CertificateHandle value) { SetSecondaryCertificate(value); }

		// OftpSession: a certificate a signature may be checked with (OftpSession2: iH)
		public void AddSignerCertificate(CertificateHandle value) { if (value != null) signerCertificates.Add(value); }
		public void iH(CertificateHandle value) { AddSignerCertificate(value); }

		// OftpSession: whether the content starts with MIME headers (OFTP's files do not: both sessions turn it off; OftpSession2: iY)
		public void SetParseHeaders(bool value) { parseHeaders = value; }
		public void iY(bool value) { SetParseHeaders(value); }

		// EngineOutputStream: a block of the file; the last call (end) processes what came and writes the content out
		public void f(byte[] data, int offset, int count, bool end)
		{
			received.Write(data, offset, count);
			if (end)
			{
				Process(received.ToArray(), false);
				received.SetLength(0);
			}
		}

		// EngineOutputStream's close: closes the output
		public void iV() { output.Close(); }

		// OftpSession: the whole input processed at once; a header naming compressed-data makes it decompressed whatever the
		// switches say (the sessions decompress a decrypted file so) (OftpSession2: i)
		public void ProcessHeader(string header, DataStream input)
		{
			Process(input.ReadToEndBytes(), (header ?? "").IndexOf("compressed-data", System.StringComparison.OrdinalIgnoreCase) >= 0);
		}
		public void i(string header, DataStream input) { ProcessHeader(header, input); }

		private void Process(byte[] data, bool compressed)
		{
			if (parseHeaders)
			{
				data = SkipHeaders(data);
			}
			if (decrypt)
			{
				CmsMessage message = new CmsMessage(context, syncRoot);
				message.SetInputData(data);
				message.SetCertificate(certificate);
				message.SetSecondaryCertificate(secondaryCertificate);
				message.Decrypt();
				data = message.GetOutputData();
			}
			if (decompress || compressed)
			{
				data = new CmsCompressedData(data).GetContent();
			}
			if (verify)
			{
				CmsMessage message = new CmsMessage(context, syncRoot);
				message.SetInputData(data);
				for (int k = 0; k < signerCertificates.Count; k++)
				{
					message.GetSignerCertificates().Add(signerCertificates[k]);
				}
				message.VerifySignature();
				data = message.GetOutputData();
			}
			output.Write(data, 0, data.Length);
		}

		// the content after a leading MIME header block (lines up to an empty one), when it does not start as DER does
		private static byte[] SkipHeaders(byte[] data)
		{
			if (data.Length == 0 || data[0] == 0x30)
			{
				return data;
			}
			for (int k = 0; k + 3 < data.Length; k++)
			{
				if (data[k] == '\r' && data[k + 1] == '\n' && data[k + 2] == '\r' && data[k + 3] == '\n')
				{
					byte[] rest = new byte[data.Length - k - 4];
					System.Array.Copy(data, k + 4, rest, 0, rest.Length);
					return rest;
				}
			}
			return data;
		}
	}
}
