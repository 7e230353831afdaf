using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions
{
	/// <summary>
	/// A certificate's RSA key loaded from a store, as RsaSigner's two callers give one: JwtAssertionBuilder a
	/// store type code, OAuthSession2 its name (StringUtil2.Qs's codes: 0 USER, 1 MACHINE system stores by name, 2 PFXFILE,
	/// 3 PFXBLOB in Base64, 6 PEMKEY_FILE, 7 PEMKEY_BLOB, the PEM a private key as lfs220C.cs stores one, or encrypted with
	/// the password), with its password and subject ("*" any certificate with a private key, else one whose subject holds
	/// it). 088's CertificateHandle and 087's HttpServer.v (HttpServer.cs) load the same stores.
	/// </summary>
	internal sealed partial class Certificate
	{
		private readonly RSA key;

		// JwtAssertionBuilder's and OAuthSession2's certificate (088's CertificateHandle(storeType, store, password, subject))
		public Certificate(int storeType, string store, string password, string subject)
		{
			switch (storeType)
			{
				case 0:
				case 1:
					using (X509Store certificates = new X509Store(store, storeType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine))
					{
						certificates.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
						X509Certificate2 found = certificates.Certificates.FirstOrDefault(c => c.HasPrivateKey && (subject == "*" || c.Subject.Contains(subject, StringComparison.OrdinalIgnoreCase)));
						this.key = found == null ? null : found.GetRSAPrivateKey();
					}
					break;
				case 2:
				case 3:
					byte[] pfx = storeType == 2 ? File.ReadAllBytes(store) : Convert.FromBase64String(store);
					this.key = X509CertificateLoader.LoadPkcs12(pfx, password, X509KeyStorageFlags.Exportable).GetRSAPrivateKey();
					break;
				case 6:
				case 7:
					string pem = storeType == 6 ? File.ReadAllText(store) : store;
					this.key = RSA.Create();
					if (string.IsNullOrEmpty(password))
					{
						this.key.ImportFromPem(pem);
					}
					else
					{
						this.key.ImportFromEncryptedPem(pem, password);
					}
					break;
			}
			if (this.key == null)
			{
				throw new CngException(121, "No certificate with an RSA private key was found in the store.");
			}
		}

		// RsaSigner.GetCertificateParameters' CertificateFactory.ToRsaParameters: the key's parameters
		public RSAParameters GetRsaParameters(bool includePrivate)
		{
			return this.key.ExportParameters(includePrivate);
		}
	}

	/// <summary>RsaSigner's reader of a certificate's RSA parameters (from its caller, which casts the result).</summary>
	internal static partial class CertificateFactory
	{
		// RsaSigner.GetCertificateParameters: the certificate's RSA parameters, the private ones too if asked
		public static object ToRsaParameters(Certificate certificate, bool includePrivate)
		{
			return certificate.GetRsaParameters(includePrivate);
		}
	}
}
