using System.IO;
using System.IO.Compression;
using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// The encoder without a listener that CrowdAuthenticator fills with a SAML AuthnRequest and reads back as bytes, which
	/// it gives base64-encoded (StringUtil2.EL) and URL-escaped as the SAMLRequest query value of the IdP's login URL: the
	/// HTTP-Redirect binding of SAML 2.0 (bindings, 3.4.4.1), whose message is DEFLATE-compressed (RFC 1951, no zlib or
	/// gzip header) before base64. The text goes in as UTF-8.
	/// </summary>
	internal sealed partial class DataEncoder2
	{
		private MemoryStream encoded;

		private DeflateStream deflater;

		// CrowdAuthenticator's new DataEncoder2(): an encoder with no listener, read back through GetBytes
		public DataEncoder2() : this((IEncoderListener)null)
		{
		}

		// CrowdAuthenticator's WriteText: the text's UTF-8 bytes into the DEFLATE stream
		public void WriteText(string text)
		{
			if (this.deflater == null)
			{
				this.encoded = new MemoryStream();
				this.deflater = new DeflateStream(this.encoded, CompressionLevel.Optimal, true);
			}
			byte[] data = Encoding.UTF8.GetBytes(text ?? "");
			this.deflater.Write(data, 0, data.Length);
		}

		// CrowdAuthenticator's Finish: ends the DEFLATE stream (its last block written)
		public void Finish()
		{
			if (this.deflater != null)
			{
				this.deflater.Dispose();
				this.deflater = null;
			}
		}

		// CrowdAuthenticator's GetBytes: the compressed bytes written so far (all of them after Finish)
		public byte[] GetBytes()
		{
			return this.encoded == null ? new byte[0] : this.encoded.ToArray();
		}
	}
}
