/*
 * Stores the settings for message processing (keys, algorithms, recipient, output and logging
 * options) and serves as its own logger. Qj resolves named settings: a known name either returns
 * the current value as a string or stores the request's value, and unknown names fall through to
 * base.Qj. Typed setters write the same fields directly, and ResetState, which the constructor
 * calls, restores the per-message values. Log entries and events go to the ILogSink given at
 * construction, if any, and log entries also go to a file when a log directory is set.
 */
using System;

namespace DataAccess
{
	internal sealed partial class MessageCryptoProcessor : EmptyBytes, IProtocolContext, ILogger2
	{
		#region Fields

		private bool detachedSignature = false;

		private bool includeCertificates = false;
		private bool useCompression = false;
		private bool requireOaep = false;
		private bool requirePss = false;
		private bool oaepRequired = false;
		private bool compressBeforeSign = false;
		private bool useAlgorithmOids = false;
		private bool defaultFlag = true;
		private bool generateSignatureTimestamp = true;
		private bool wrapDigestInfo = true;
		private bool includeHeaders = true;
		private bool optionFlag = true;
		private bool useRandomFilling = true;
		private bool includeInternalHeaders = true;

		private int state = 0;
		private int signerInfoType = 0;
		private ILogSink logSink;
		private ObjectList3 primaryItems = new ObjectList3();
		private ObjectList3 secondaryItems = new ObjectList3();
		private ObjectList3 extraItems = new ObjectList3();
		private string oaepHashAlgorithm = "sha256";

		private string oaepMgf1HashAlgorithm = "";

		private string oaepParams = "";
		private string contentTypeOid = "1.2.840.113549.1.7.1";
		/// <summary>
		/// 0 is SMIME, 1 PEM, 2 DER, as SetOutputFormat maps them; after construction it is 0,
		/// since ResetState overrides this initializer.
		/// </summary>
		private int outputFormat = 1;

		private string signatureTimestamp = "";

		private int recipientInfoType = 0;

		/// <summary>
		/// Written only by SetLogLevelValue; GetLogLevel and WriteLogEntry read logLevel instead.
		/// </summary>
		private int logLevelValue = 1;
		private string signerName = "";
		private int logLevel = 1;
		private string digestAlgorithm = "";
		private string csp = "";
		private string recipientCert = "";
		private string recipientCertFile = "";
		private string inputMessageHeaders = "";
		private string auxiliaryText = "";
		private string outputMessageHeaders = "";
		private string inputContentType = "";
		private string inputContentTransferEncoding = "";
		private string logFileName = "";
		private string logDirectory = "";
		private string logFilePath = "";
		private bool closeOutputStream = false;

		private bool closeInputStream = false;

		private byte[] signingKey = hmj;

		private string fileName = "";
		private byte[] sessionKey = hmj;
		private string recipientName = "";
		private byte[] auxiliaryData = hmj;

		private DataStream outputStream = null;

		#endregion

		public MessageCryptoProcessor(object listener, object config) : base(config)
		{
			// Any other listener type leaves logSink null, and then every event and every sink log
			// call is dropped.
			if (listener is ILogSink)
			{
				this.logSink = (ILogSink)listener;
			}
			this.ResetState();
		}

		/// <summary>
		/// For each name, a.S() true means read: the value comes back as a string, booleans as
		/// "True" or "False". Otherwise the request value is stored through a.b(), a.p() or a.J()
		/// and "" is returned. Names are tested in order and the first match wins.
		/// </summary>
		protected internal override string Qj(SettingRequest a)
		{

			if (a.a("GenerateSignatureTimestamp"))
			{
				// Throws 10204 when V() is false, whether reading or writing.
				if (!this.V())
				{
					throw new EdiException(10204, "Generating timestamps is not configurable when using the Crypto API.");
				}

				if (a.S())
				{
					return this.generateSignatureTimestamp + "";
				}
				else
				{
					this.generateSignatureTimestamp = a.b();
					return "";
				}

			}

			if (a.a("CloseInputStreamAfterProcess"))
			{

				if (a.S())
					return this.closeInputStream + "";
				else
				{
					this.closeInputStream = a.b();
					return "";
				}
			}

			if (a.a("CloseOutputStreamAfterProcess"))
			{
				if (a.S())
					return this.closeOutputStream + "";
				else
				{
					this.closeOutputStream = a.b();
					return "";
				}
			}

			if (a.a("CompressBeforeSign"))
			{
				if (a.S())
					return this.compressBeforeSign + "";
				else
				{
					this.compressBeforeSign = a.b();
					return "";
				}

			}

			if (a.a("ContentTypeOID"))
			{
				if (a.S())
					return this.contentTypeOid;
				else
				{
					this.contentTypeOid = a.p();
					return "";
				}

			}

			if (a.a("IncludeHeaders"))
			{
				if (a.S())
					return this.includeHeaders + "";
				else
				{
					this.includeHeaders = a.b();
					return "";
				}
			}

			if (a.a("IncludeInternalHeaders"))
			{
				if (a.S())
					return this.includeInternalHeaders + "";
				else
				{
					this.includeInternalHeaders = a.b();
					return "";
				}
			}

			if (a.a("InputContentType"))
			{
				if (a.S())
					return this.inputContentType + "";
				else
				{
					this.inputContentType = a.p();
					return "";
				}
			}

			if (a.a("InputContentTransferEncoding"))
			{
				if (a.S())
					return this.inputContentTransferEncoding + "";
				else
				{
					this.inputContentTransferEncoding = a.p();
					return "";
				}
			}

			if (a.a("InputMessageHeaders"))
			{
				if (a.S())
					return this.inputMessageHeaders;
				else
				{
					this.inputMessageHeaders = a.p();
					return "";
				}
			}

			if (a.a("LogDirectory"))
			{
				if (a.S())
					return this.logDirectory;
				else
				{
					this.logDirectory = a.p();
					return "";
				}
			}

			if (a.a("LogFileName"))
			{
				if (a.S())
					return this.logFileName;
				else
				{
					this.logFileName = a.p();
					return "";
				}
			}

			if (a.a("LogLevel"))
			{
				if (a.S())
					return this.logLevel + "";
				else
				{
					this.logLevel = a.J();
					return "";
				}
			}

			if (a.a("OutputMessageHeaders"))
			{
				if (a.S())
					return this.outputMessageHeaders;
				else
				{
					this.outputMessageHeaders = a.p();
					return "";
				}
			}

			if (a.a("OAEPRSAHashAlgorithm"))
			{
				// Read back through GetDigestAlgorithm, which returns oaepHashAlgorithm, the field
				// SetOaepHashAlgorithm writes.
				if (a.S())
					return this.GetDigestAlgorithm() + "";
				else
				{
					this.SetOaepHashAlgorithm(a.p());
					return "";
				}
			}

			if (a.a("OAEPMGF1HashAlgorithm"))
			{
				if (a.S())
					return this.GetOaepMgf1Hash() + "";
				else
				{
					this.SetOaepMgf1Hash(a.p());
					return "";
				}
			}

			if (a.a("OAEPParams"))
			{
				if (a.S())
					return this.GetOaepParams() + "";
				else
				{
					this.SetOaepParams(a.p());
					return "";
				}
			}

			if (a.a("RecipientCert"))
			{
				if (a.S())
					return this.recipientCert;
				else
				{
					this.recipientCert = a.p();
					return "";
				}
			}

			if (a.a("RecipientCertFile"))
			{
				if (a.S())
					return this.recipientCertFile;
				else
				{
					this.recipientCertFile = a.p();
					return "";
				}
			}

			if (a.a("RecipientInfoType"))
			{
				if (a.S())
					return this.recipientInfoType + "";
				else
				{
					this.recipientInfoType = a.J();
					return "";
				}
			}

			if (a.a("RequireOAEP"))
			{
				if (a.S())
					return this.requireOaep + "";
				else
				{
					this.requireOaep = a.b();
					return "";
				}
			}

			if (a.a("RequirePSS"))
			{
				if (a.S())
					return this.requirePss + "";
				else
				{
					this.requirePss = a.b();
					return "";
				}
			}

			if (a.a("SignatureTimeStamp"))
			{
				if (a.S())
					return this.signatureTimestamp;
				else
				{
					this.signatureTimestamp = a.p();
					return "";
				}
			}

			if (a.a("SignerInfoType"))
			{
				if (a.S())
					return this.signerInfoType + "";
				else
				{
					this.signerInfoType = a.J();
					return "";
				}
			}

			if (a.a("UseAlgorithmOIDs"))
			{
				if (a.S())
					return this.useAlgorithmOids + "";
				else
				{
					this.useAlgorithmOids = a.b();
					return "";
				}

			}

			if (a.a("UseRandomFilling"))
			{
				if (a.S())
					return this.useRandomFilling + "";
				else
				{
					this.useRandomFilling = a.b();
					return "";
				}
			}

			if (a.a("WrapDigestInfo"))
			{
				if (a.S())
					return this.wrapDigestInfo + "";
				else
				{
					this.wrapDigestInfo = a.b();
					return "";
				}
			}

			// UseCryptoAPI and UseInternalSecurityAPI drive the same flag through n and V with
			// opposite senses: setting UseCryptoAPI to true calls n(false), and reading it returns
			// the negation of V().
			if (a.a("UseCryptoAPI"))
			{
				if (!a.S())
				{
					this.n(!a.b());
					return "";
				}
				else
				{
					return !this.V() + "";
				}
			}

			if (a.a("CSP"))
			{
				// The CSP is only reachable when V() is false, which is when UseCryptoAPI reads as
				// true; otherwise 10204 is thrown.
				if (this.V())
				{
					throw new EdiException(10204, "Getting the CSP is not available when not using the Crypto API.");
				}
				if (!a.S())
				{
					this.SetCsp(a.T());
					return "";
				}
				else
				{
					return this.GetCsp();
				}
			}

			if (a.a("UseInternalSecurityAPI"))
			{
				if (!a.S())
				{
					this.n(a.b());
					return "";
				}
				else
				{
					return this.V() + "";
				}
			}
			return base.Qj(a);
		}

		public void SetDetachedSignature(bool c)
		{
			this.detachedSignature = c;
		}

		public void SetSigningKey(byte[] d)
		{
			this.signingKey = d;
		}

		public void SetSignerName(string p)
		{
			this.signerName = p;
		}

		/// <summary>
		/// Upper-cases with the invariant culture, passes the result through StringUtil2.T and
		/// stores what AlgorithmOidMap.ToOid returns; a null argument throws at ToUpper.
		/// </summary>
		public void SetDigestAlgorithm(string d)
		{
			this.digestAlgorithm = AlgorithmOidMap.ToOid(StringUtil2.T(d.ToUpper(System.Globalization.CultureInfo.InvariantCulture)));
		}

		protected internal string GetCsp()
		{
			return this.csp;
		}

		protected internal void SetCsp(string d)
		{
			this.csp = d;
		}

		public void SetUseCompression(bool i)
		{
			this.useCompression = i;
		}

		public void SetIncludeCertificates(bool p)
		{
			this.includeCertificates = p;
		}

		public void SetOaepHashAlgorithm(string h)
		{
			this.oaepHashAlgorithm = h;
		}

		/// <summary>
		/// Returns the OAEP hash setting, not digestAlgorithm.
		/// </summary>
		public string GetDigestAlgorithm()
		{
			return this.oaepHashAlgorithm;
		}

		public void SetOaepMgf1Hash(string p)
		{
			this.oaepMgf1HashAlgorithm = p;
		}

		public string GetOaepMgf1Hash()
		{
			return this.oaepMgf1HashAlgorithm;
		}

		public void SetOaepParams(string p)
		{
			this.oaepParams = p;
		}

		public string GetOaepParams()
		{
			return this.oaepParams;
		}

		/// <summary>
		/// Writes oaepRequired; the RequireOAEP setting in Qj uses requireOaep instead.
		/// </summary>
		public void SetRequireOaep(bool p)
		{
			this.oaepRequired = p;
		}

		public void SetLogLevelValue(int l)
		{
			this.logLevelValue = l;
		}

		/// <summary>
		/// Surrounding whitespace is ignored; any other value throws 10220 and leaves outputFormat
		/// unchanged.
		/// </summary>
		public void SetOutputFormat(string p)
		{
			p = p.Trim();

			if (StringUtil2.Gd(p, "SMIME"))
			{
				this.outputFormat = 0;
			}
			else if (StringUtil2.Gd(p, "PEM"))
			{
				this.outputFormat = 1;
			}
			else if (StringUtil2.Gd(p, "DER"))
			{
				this.outputFormat = 2;
			}
			else
			{
				throw new EdiException(10220, "invalid format,  it should be in the format of 'SMIME', 'PEM' or 'DER' ");
			}
		}

		public void OnLog(int i, string message)
		{
			if (this.logSink != null)
			{
				this.logSink.eB(i, message);
			}
		}

		public void OnStringEvent(string CheckpointOID, string Text, string Location, string UserData)
		{
			if (this.logSink != null)
			{
				this.logSink.ts(CheckpointOID, Text, Location, UserData);
			}
		}

		public void OnBinaryEvent(string CheckpointOID, string Text, string Location, byte[] UserData)
		{
			if (this.logSink != null)
			{
				this.logSink.tj(CheckpointOID, Text, Location, UserData);
			}
		}

		public int GetLogLevel()
		{
			return this.logLevel;
		}

		/// <summary>
		/// An entry passes when logLevel &gt;= LogLevel; e.g. logLevel 1 accepts levels 0 and 1 and
		/// drops 2. A passing entry goes to the sink, and when a log directory is set a line with
		/// timestamp, level, location and text is written to the ".log" file.
		/// </summary>
		public void WriteLogEntry(int LogLevel, string Info, string Location)
		{
			if (this.logLevel >= LogLevel)
			{
				if (this.logSink != null)
				{
					this.logSink.KI(LogLevel, Info, Location);
				}
			}

			if ((this.logLevel >= LogLevel) && !StringUtil2.TQ(this.logDirectory))
			{
				byte[] msg = StringUtil2.xW(ByteBuffer2.va("[%s] [%d] [%s] %s\r\n", DateFormatter.Y(), LogLevel, Location, Info));
				this.AppendToLogFile(".log", msg, 0, msg.Length);
			}
		}

		public void WriteLogFile(string a, byte[] b, int c, int d)
		{
			this.AppendToLogFile(a, b, c, d);
		}

		public void WriteLogFileAlias(string a, byte[] b, int c, int d)
		{
			this.WriteLogFile(a, b, c, d);
		}

		/// <summary>
		/// Always true, so callers that check it gate only on GetLogLevel.
		/// </summary>
		public bool IsLoggingEnabled()
		{
			return true;
		}

		/// <summary>
		/// Returns without writing when the log directory is not set, but the file path used is
		/// logFilePath plus the suffix. A failure is reported through OnLog with code 304 rather
		/// than thrown, and the stream is closed in finally with close errors ignored.
		/// </summary>
		private void AppendToLogFile(string suff, byte[] d, int off, int numBytes)
		{
			if (StringUtil2.TQ(this.logDirectory))
			{
				return;
			}
			FileByteStream fs = null;

			try
			{
				fs = new FileByteStream(this.logFilePath + suff, true);
				fs.Nu(d, off, numBytes);
				fs.LB();
				return;
			}
			catch (Exception ex)
			{
				String msg = "Unable to write log file " + this.logFilePath + ": " + EdiException.J(ex);
				this.OnLog(304, msg);
			}
			finally
			{
				if (fs != null)
				{
					try
					{
						fs.uZ();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void SetFileName(string d)
		{
			this.fileName = d;
		}

		public void SetSessionKey(byte[] d)
		{
			this.sessionKey = d;
		}

		public void SetRecipientName(string d)
		{
			this.recipientName = d;
		}

		/// <summary>
		/// Restores per-message state: keys and auxiliary data back to hmj, both item lists
		/// cleared, n(true), signer name "3DES", digest set from "SHA256" through
		/// SetDigestAlgorithm, output format 0 and no output stream. Logging settings, header
		/// flags, OAEP options, recipient certificate settings and extraItems are left as they are.
		/// </summary>
		public void ResetState()
		{
			this.state = 0;

			this.detachedSignature = false;
			this.signingKey = hmj;
			this.sessionKey = hmj;
			this.auxiliaryData = hmj;
			this.secondaryItems.Clear();
			this.primaryItems.Clear();
			this.n(true);
			this.SetSignerName("3DES");
			this.SetDigestAlgorithm("SHA256");
			this.fileName = "";
			this.recipientName = "";
			this.auxiliaryText = "";
			this.closeOutputStream = false;
			this.closeInputStream = false;
			this.useRandomFilling = true;
			this.optionFlag = true;
			this.outputFormat = 0;
			this.outputStream = null;
		}
	}
}
