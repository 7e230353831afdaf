/*
 * Decides whether a server certificate is accepted against an authorized-certificates setting and
 * logs each outcome. ValidateServerCertificate feeds the server bytes to an EcKeyBuilder, which
 * reports each certificate it finds to a private CertificateCollector. It then compares the
 * setting with each collected certificate, or with keys parsed from the setting when it starts
 * with an RSA public key header. Each logging helper swallows its own exceptions, so logging
 * cannot change a validation result.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace DataAccess
{
	internal class CertificateValidator
	{
		protected internal CacheContext Connection;
		protected internal ObjectList ConnectionParams = new ObjectList();

		protected internal ObjectList SslOptions = new ObjectList();

		protected internal bool IsEnabled = true;

		private bool validationActive = true;

		public IByteLogger Validator = NullTrustStore.Instance;

		/// <summary>
		/// Logs at level 2 with the channel attached; StringUtil.aK renders the accepted flag.
		/// </summary>
		public static void LogServerCertResult(string channel, EvdeFen.Sql.ILogger logger, string certificate, bool accepted)
		{
			try
			{
				if (logger != null)
				{
					logger.Log(2, LogEntry2.SslCertificate.WithChannel(channel), "Certificate validation complete. Server Certificate: [{0}] Accepted: {1}", new object[]
					{
						certificate,
						StringUtil.aK(accepted)
					});
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same as LogUserAuthorizedCert with no channel.
		/// </summary>
		public static void LogCertResult(EvdeFen.Sql.ILogger logger, string authorizedCert, byte[] serverCert, bool accepted)
		{
			CertificateValidator.LogUserAuthorizedCert(null, logger, authorizedCert, serverCert, accepted);
		}

		public static void LogUserAuthorizedCert(string channel, EvdeFen.Sql.ILogger logger, string authorizedCert, byte[] serverCert, bool accepted)
		{
			try
			{
				// The level-4 check comes before formatting, so StringUtil.Mn runs only when the
				// entry will be written.
				if (logger != null && logger.IsEnabled(4, LogEntry2.SslCertificate))
				{
					logger.Log(4, LogEntry2.SslCertificate.WithChannel(channel), "Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new object[]
					{
						authorizedCert,
						StringUtil.Mn(serverCert),
						StringUtil.aK(accepted)
					});
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes a header and then one numbered line per certificate, only when level 5 is
		/// enabled; for example, two server certificates give "Server Certs:", "Server Cert0:
		/// [...]" and "Server Cert1: [...]", each ending in CRLF.
		/// </summary>
		public static void LogCertChain(EvdeFen.Sql.ILogger logger, ItemList2<byte[]> certificates, bool isServer)
		{
			try
			{
				if (logger != null && logger.IsEnabled(5, LogEntry2.SslCertificate) && certificates != null)
				{
					TextBuffer builder = new TextBuffer();
					if (isServer)
					{
						builder.Append("Server Certs:\r\n");
					}
					else
					{
						builder.Append("Client Certs:\r\n");
					}
					for (int i = 0; i < certificates.tG(); i++)
					{
						if (isServer)
						{
							builder.Append("Server Cert");
						}
						else
						{
							builder.Append("Client Cert");
						}
						builder.Append(StringUtil.YR("{0}: [{1}]\r\n", new string[]
						{
							string.Concat(i),
							StringUtil.Mn(certificates.yG(i))
						}));
					}
					logger.Log(5, LogEntry2.SslCertificate, builder.ToString(), Array.Empty<object>());
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A null or empty setting, or "trusted" in any case, returns defaultResult; "*" returns
		/// true. Otherwise the result is true only when a pattern matches some certificate through
		/// StringSlicer.o, or an RSA key from the setting equals a server certificate under
		/// StringUtil.aq. Every other outcome, exceptions included, returns false, and the parsed
		/// chain is logged.
		/// </summary>
		public static bool ValidateServerCertificate(string channel, string authorizedCerts, EvdeFen.Sql.ILogger logger, byte[] serverCert, bool defaultResult)
		{
			bool result = false;
			string text = authorizedCerts;
			ItemList2<byte[]> serverCerts = null;
			try
			{
				if (text == null || text.Length <= 0 || text.ToLower().Equals("trusted"))
				{
					// When defaultResult is false, the chain is parsed only to log a description
					// of each certificate; this does not change the result.
					if (!defaultResult)
					{
						CertificateValidator.CertificateCollector collector = new CertificateValidator.CertificateCollector();
						EcKeyBuilder certificate = new EcKeyBuilder(collector);
						certificate.U(9);
						certificate.l(serverCert);
						certificate.S();
						serverCerts = collector.GetCertificates();
						for (int i = 0; i < serverCerts.tG(); i++)
						{
							certificate.M(serverCerts.yG(i));
							string description = CertificateValidator.DescribeCertificate(certificate);
							CertificateValidator.LogServerCertResult(channel, logger, description, defaultResult);
						}
					}
					CertificateValidator.LogUserAuthorizedCert(channel, logger, text, serverCert, defaultResult);
					return defaultResult;
				}
				if (text.Equals("*"))
				{
					CertificateValidator.LogUserAuthorizedCert(channel, logger, text, serverCert, true);
					return true;
				}
				CertificateValidator.CertificateCollector serverCollector = new CertificateValidator.CertificateCollector();
				EcKeyBuilder serverCertificate = new EcKeyBuilder(serverCollector);
				serverCertificate.U(9);
				serverCertificate.l(serverCert);
				serverCertificate.S();
				serverCerts = serverCollector.GetCertificates();
				string normalized = "";
				// Spaces and colons are stripped, so "AB:CD EF" becomes "ABCDEF". A ';' then
				// separates alternatives, so "AA;BB" tries AA before BB.
				normalized = text.Replace(" ", "").Replace(":", "");
				EcKeyBuilder candidate = new EcKeyBuilder();
				string[] patterns;
				if (normalized.IndexOf(";") > -1)
				{
					patterns = StringSlicer.C(normalized, ";");
				}
				else
				{
					patterns = new string[]
					{
						normalized
					};
				}
				// Patterns form the outer loop and certificates the inner one, and the first hit
				// returns at once.
				foreach (string pattern in patterns)
				{
					for (int k = 0; k < serverCerts.tG(); k++)
					{
						// The same builder is reset before each certificate, so no fields carry
						// over from the previous one.
						candidate.a();
						candidate.M(serverCerts.yG(k));
						string description = CertificateValidator.DescribeCertificate(candidate);
						// Logged once per pattern and certificate pair, so with several patterns
						// the same certificate is logged repeatedly.
						if (!defaultResult)
						{
							CertificateValidator.LogServerCertResult(channel, logger, description, defaultResult);
						}
						if (StringSlicer.o(pattern, candidate.D()))
						{
							CertificateValidator.LogUserAuthorizedCert(channel, logger, text, serverCert, true);
							return true;
						}
						if (StringSlicer.o(pattern, candidate.M()))
						{
							CertificateValidator.LogUserAuthorizedCert(channel, logger, text, serverCert, true);
							return true;
						}
					}
				}
				// Tests the raw text, because the stripped form has lost the spaces inside this
				// header.
				if (text.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
				{
					CertificateValidator.CertificateCollector keyCollector = new CertificateValidator.CertificateCollector();
					// The builder is reset and pointed at a fresh collector, so the keys parsed
					// from the setting stay apart from the server chain.
					candidate.a();
					candidate.f(keyCollector);
					candidate.U(9);
					candidate.k(text);
					candidate.S();
					ItemList2<byte[]> authorizedKeys = keyCollector.GetCertificates();
					for (int l = 0; l < serverCerts.tG(); l++)
					{
						for (int m = 0; m < authorizedKeys.tG(); m++)
						{
							if (StringUtil.aq(serverCerts.yG(l), authorizedKeys.yG(m)))
							{
								CertificateValidator.LogCertResult(logger, text, serverCert, true);
								return true;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			// serverCerts is still null when an exception came before the chain was parsed, and
			// then nothing is logged.
			if (serverCerts != null)
			{
				CertificateValidator.LogCertChain(logger, serverCerts, true);
			}
			return result;
		}

		/// <summary>
		/// Joins four EcKeyBuilder fields in a fixed order into one line for the log.
		/// </summary>
		public static string DescribeCertificate(EcKeyBuilder certificate)
		{
			return StringUtil.YR("Subject: {0} SubjectAltNames: {1} Issuer: {2} Expires: {3}", new string[]
			{
				certificate.g(),
				certificate.w(),
				certificate.V(),
				certificate.f()
			});
		}

		protected virtual void OnInitialize(CacheContext context)
		{
		}

		/// <summary>
		/// WriteBatchFlagged is the only method that stores anything: it appends each data array
		/// and creates the list on first use. GetCertificates therefore returns null until
		/// something has been reported.
		/// </summary>
		private sealed class CertificateCollector : IBatchWriter
		{
			private ItemList2<byte[]> certificates;

			public ItemList2<byte[]> GetCertificates()
			{
				return this.certificates;
			}

			public void WriteBatchBlob(byte[] data, string name, string value, string extra, int offset, int length)
			{
			}

			public void WriteBatchFlagged(byte[] data, string name, string value, string extra, bool flag)
			{
				if (this.certificates == null)
				{
					this.certificates = new ItemList2<byte[]>();
				}
				this.certificates.Add(data);
			}

			public void WriteBatchEntry(int index, string value)
			{
			}

			public void WriteBatchRow(string name, int index, string value, int count)
			{
			}

			public void WriteBatchName(string name)
			{
			}

			public void WriteBatchTriple(int index, string name, string value)
			{
			}
		}
	}
}
