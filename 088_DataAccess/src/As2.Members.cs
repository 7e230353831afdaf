using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DataAccess
{
	internal partial class As2Sender
	{
		// the crypto engine the MDN's signature filter is given (CmsStreamFilter.SetProvider keeps it): this sender's
		// SmimeMessageBuilder
		private object GetCryptoProvider() { return CryptoEngine; }

		// "GetSSLUrl": the certificate the server at the URL presents in its TLS handshake, taken as the accepted server
		// certificate (sslServerCert, what SetCertificate sets under SSLAcceptServerCertType 1)
		private void RetrieveSslCertificate(string url)
		{
			Uri uri = new Uri(url);
			using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient(uri.Host, uri.Port))
			using (System.Net.Security.SslStream ssl = new System.Net.Security.SslStream(client.GetStream(), false, (sender, certificate, chain, errors) => true))
			{
				ssl.AuthenticateAsClient(uri.Host);
				sslServerCert = new CertificateHandle(ssl.RemoteCertificate.GetRawCertData());
			}
		}

		// InSituTestRunner: its test's Transport/HTTP TLS attribute; the URL it just set (ad) is taken over HTTPS
		public void yV(bool tls)
		{
			if (tls && url.StartsWith("http:", StringComparison.OrdinalIgnoreCase))
			{
				url = "https:" + url.Substring(5);
			}
		}
	}

	internal partial class AS2Receiver
	{
		// the context the CMS filter is given (CmsStreamFilter.SetRuntimeContext keeps it), this receiver, as OftpSession's
		// GetEngineContext is its session
		private object GetRuntimeContext() { return this; }

		// StripDuplicateSuffix's lengths (a Formatters type of this name hides string.Length's form)
		private static int StringLength(string value) { return value.Length; }

		// the receipt built by BuildMdnMessage written as the synchronous response (its headers, an empty line, its body) to
		// the response stream; without one there is no HTTP environment (ThrowNoHttpResponseError)
		protected internal virtual void SendResponse()
		{
			if (receipt == null)
			{
				return;
			}
			if (responseStream == null)
			{
				ThrowNoHttpResponseError();
			}
			byte[] head = Encoding.ASCII.GetBytes(receipt.GetHeaders() + "\r\n");
			responseStream.Write(head, 0, head.Length);
			byte[] body = receipt.GetContent() ?? EmptyBytes.hmj;
			responseStream.Write(body, 0, body.Length);
			responseStream.Flush();
		}
	}

	internal partial class ComponentBase
	{
		// the server certificate accepted under SSLAcceptServerCertType 1 (As2Sender's SetCertificate/GetCertificate, GetSSLUrl)
		protected internal CertificateHandle sslServerCert;

		private string clientSetting = "";

		// AS2Receiver's HTTP client settings ("name=value"), applied through the component's setting chain; the last is read back
		public void SetSetting(string setting)
		{
			Qj(new SettingRequest(setting));
			clientSetting = setting ?? "";
		}
		public string GetSetting() { return clientSetting; }

		// AS2Receiver's AsyncMDNTimeout, the request timeout in seconds (uj/rc)
		public int GetTimeout() { return uj(); }
		public virtual void SetTimeout(int seconds) { rc(seconds); }
	}

	internal partial class ConnectionBase
	{
		// the connection the component has open, null while none: the HTTP requests of ComponentBase open none of their own
		public object Connection { get { return null; } }
	}

	internal static partial class DictionaryUtil
	{
		// the connection the current thread works on (none is registered by the HTTP requests)
		[ThreadStatic] private static object activeConnection;
		public static object GetActiveConnection() { return activeConnection; }
	}

	internal static partial class EdiHelper
	{
		// As2Sender's signature algorithm by its AS2 MIC name (sha1, md5, sha-224, sha-256, sha-384, sha-512; "" none);
		// an unknown name fails (As2Sender answers it with its 601)
		public static string NormalizeAlgorithm(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return "";
			}
			string name = As2Sender.DetectMicAlgorithm(value, null);
			if (name == null)
			{
				throw new EdiException(601, "Unsupported signature algorithm.");
			}
			return name;
		}
	}

	internal static partial class StringUtil2
	{
		// a header's value from a header block ("" when missing; the name in any case)
		public static string FindHeader(string headers, string name)
		{
			ObjectList3 list = new ObjectList3();
			HeaderParser2.ParseHeaders(list, headers);
			return CmsMessage.GetHeaderValue(list, name) ?? "";
		}
	}

	internal partial interface TextDecoder
	{
		// RFC 2047 encoded words (=?charset?B|Q?text?=) of a header value decoded (AS2Receiver's Content-Disposition)
		public static string Decode(string value)
		{
			return Regex.Replace(value ?? "", @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", match =>
			{
				Encoding encoding = Encoding.GetEncoding(match.Groups[1].Value);
				string text = match.Groups[3].Value;
				if (match.Groups[2].Value.ToUpperInvariant() == "B")
				{
					return encoding.GetString(Convert.FromBase64String(text));
				}
				MemoryStream bytes = new MemoryStream();
				for (int k = 0; k < text.Length; k++)
				{
					if (text[k] == '_') bytes.WriteByte((byte)' ');
					else if (text[k] == '=' && k + 2 < text.Length) { bytes.WriteByte(Convert.ToByte(text.Substring(k + 1, 2), 16)); k += 2; }
					else bytes.WriteByte((byte)text[k]);
				}
				return encoding.GetString(bytes.ToArray());
			});
		}
	}

	internal partial class CmsMessage
	{
		private string inputHeaders = "";
		private byte[] signedEntity;
		private bool wrapDigestInfo;
		private CertificateHandle certificateChain;

		// AS2Receiver's MDN signer: PSS (SetPss), the chain and DigestInfo wrapping kept (Sign writes a PKCS #1 v1.5 signature
		// with the certificate alone), the hash by the MIC's name
		public void SetUsePss(bool value) { SetPss(value); }
		public void SetCertificateChain(CertificateHandle value) { certificateChain = value; }
		public void SetWrapDigestInfo(bool value) { wrapDigestInfo = value; }
		public void SetHashAlgorithm(string value) { SetSignatureHashAlgorithm(value); }

		// the content's own header block (its Content-Type line): the signed entity is these headers, an empty line and the
		// input, signed detached (RFC 1847 multipart/signed, as the MDN is sent)
		public void SetInputHeaders(string headers)
		{
			inputHeaders = headers ?? "";
			byte[] head = Encoding.ASCII.GetBytes(inputHeaders + "\r\n");
			signedEntity = new byte[head.Length + inputData.Length];
			Array.Copy(head, signedEntity, head.Length);
			Array.Copy(inputData, 0, signedEntity, head.Length, inputData.Length);
			inputData = signedEntity;
			SetDetachedSignature(true);
			// the headers come back through GetOutputHeaders, so Sign writes the bare signature
			includeHeaders = false;
			includeInternalHeaders = false;
		}

		// after Sign: the multipart/signed Content-Type line; the output becomes the multipart body (the signed entity, then
		// the signature as application/pkcs7-signature in Base64)
		public string GetOutputHeaders()
		{
			if (signedEntity == null)
			{
				return inputHeaders;
			}
			string hash = signatureHashAlgorithm.ToUpperInvariant().Replace("-", "");
			string micalg = hash == "SHA1" ? "sha1" : hash == "SHA512" ? "sha-512" : "sha-256";
			string boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
			MemoryStream body = new MemoryStream();
			byte[] open = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
			body.Write(open, 0, open.Length);
			body.Write(signedEntity, 0, signedEntity.Length);
			byte[] signature = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\nContent-Type: application/pkcs7-signature; name=smime.p7s\r\n"
				+ "Content-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7s\r\n\r\n"
				+ Convert.ToBase64String(outputData, Base64FormattingOptions.InsertLineBreaks) + "\r\n--" + boundary + "--\r\n");
			body.Write(signature, 0, signature.Length);
			outputData = body.ToArray();
			signedEntity = null;
			return "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + micalg + "; boundary=\"" + boundary + "\"\r\n";
		}
	}
}
