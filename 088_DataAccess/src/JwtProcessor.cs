/*
 * Holds per-message byte buffers and expected-claim settings, and wraps a JweEncryptor subclass
 * and a JwsVerifier subclass built from the same owner and settings. Setters pass values to one
 * helper or both. HandleOption routes each option to the helper that needs it, and isEncrypted
 * decides which helper answers reads of shared options. When the owner is a SessionLog, the Report
 * methods here and the events of both helpers land in that one log; otherwise they are dropped.
 */
namespace DataAccess
{
	internal sealed partial class JwtProcessor : EmptyBytes
	{
		private PrimaryLogForwarder encryptor;

		private SecondaryLogForwarder verifier;

		private bool isEncrypted;

		private bool validateClaimTime;

		private SessionLog log;

		private ByteBuffer2 rawData = new ByteBuffer2();

		private ByteBuffer2 inputMessage = new ByteBuffer2();

		private ByteBuffer2 outputMessage = new ByteBuffer2();

		private ByteBuffer2 header = new ByteBuffer2();

		private ByteBuffer2 payload = new ByteBuffer2();

		private ByteBuffer2 signature = new ByteBuffer2();

		private ByteBuffer2 key = new ByteBuffer2();

		private ByteBuffer2 algorithm = new ByteBuffer2();

		private ByteBuffer2 certificate = new ByteBuffer2();

		private ByteBuffer2 identity = new ByteBuffer2();

		private ObjectList3 claims = new ObjectList3();

		private ObjectList3 headerParameters = new ObjectList3();

		private ByteBuffer2 expectedAudience = new ByteBuffer2();

		private ByteBuffer2 expectedExp = new ByteBuffer2();

		private ByteBuffer2 expectedIssuer = new ByteBuffer2();

		private ByteBuffer2 expectedSubject = new ByteBuffer2();

		private ByteBuffer2 expectedNotBefore = new ByteBuffer2();

		private ByteBuffer2 expectedIssuedAt = new ByteBuffer2();

		private ByteBuffer2 expectedJwtId = new ByteBuffer2();

		private ByteBuffer2 audienceDelimiter = new ByteBuffer2();

		/// <summary>
		/// Reset calls Restart and ResetState on the helpers, so it must follow their construction.
		/// The delimiter is set afterwards, and Reset never touches it, so ";" survives later
		/// resets.
		/// </summary>
		public JwtProcessor(object owner, object settings)
			: base(settings)
		{
			// For any other owner log stays null, and every Report method then does nothing.
			if (owner is SessionLog)
			{
				this.log = (SessionLog)owner;
			}
			this.encryptor = new PrimaryLogForwarder(owner, settings);
			this.verifier = new SecondaryLogForwarder(owner, settings);
			this.Reset();
			this.audienceDelimiter.M(";");
			this.validateClaimTime = false;
		}

		public void AppendHeader(string value)
		{
			this.header.M(value);
		}

		public void AppendPayload(string value)
		{
			this.payload.M(value);
		}

		public void AppendSignature(string value)
		{
			this.signature.M(value);
		}

		public void AppendKey(string value)
		{
			this.key.M(value);
		}

		public void AppendAlgorithm(string value)
		{
			this.algorithm.M(value);
		}

		public void AppendCertificate(string value)
		{
			this.certificate.M(value);
		}

		public void AppendIdentity(string value)
		{
			this.identity.M(value);
		}

		/// <summary>
		/// WriteStatus, WriteCode and WriteText reach only the encryptor and WriteFlags only the
		/// verifier. WriteBytes and WriteLine feed both, so either helper has the payload and key
		/// identifier whichever path runs.
		/// </summary>
		public void WriteStatus(int value)
		{
			this.encryptor.SetAlgorithmCode(value);
		}

		public void WriteCode(int value)
		{
			this.encryptor.SetPolicy(value);
		}

		public void WriteFlags(int value)
		{
			this.verifier.SetAlgorithm(value);
		}

		public void WriteText(string value)
		{
			this.encryptor.SetAad(value);
		}

		public void WriteBytes(byte[] value)
		{
			this.encryptor.AppendPayload(value);
			this.verifier.AppendPayload(value);
		}

		public void WriteLine(string value)
		{
			this.encryptor.SetKeyIdentifier(value);
			this.verifier.SetKeyId(value);
		}

		public void AppendRaw(string value)
		{
			this.rawData.M(value);
		}

		/// <summary>
		/// The first name group is shared by both helpers, the second goes only to the encryptor,
		/// the third only to the verifier, and the rest are fields kept here; unknown names go to
		/// base.Qj.
		/// </summary>
		protected internal string HandleOption(SettingRequest request)
		{
			string result;
			if (request.a("CloseInputStreamAfterProcess") || request.a("CloseOutputStreamAfterProcess") || request.a("KeyEncoding") || request.a("StrictValidation") || request.a("SerializationMethod") || request.a("RawHeader"))
			{
				// A read of a shared option asks the verifier unless isEncrypted is set. A write
				// goes to both helpers, so the value is in place for either.
				if (request.S())
				{
					if (!this.isEncrypted)
					{
						result = this.verifier.GetSetOption(request);
					}
					else
					{
						result = this.encryptor.GetSetOption(request);
					}
				}
				else
				{
					this.encryptor.GetSetOption(request);
					this.verifier.GetSetOption(request);
					result = "";
				}
			}
			else if (request.a("PBES2Count") || request.a("PBES2SaltLength") || request.a("CompressionAlgorithm") || request.a("PartyUInfo") || request.a("PartyVInfo"))
			{
				result = this.encryptor.GetSetOption(request);
			}
			else if (request.a("IssuerCerts") || request.a("IncludeCertificateFormat") || request.a("AllowedSigningAlgorithms"))
			{
				result = this.verifier.GetSetOption(request);
			}
			else if (request.a("AudienceDelimiter"))
			{
				if (request.S())
				{
					result = this.audienceDelimiter.f();
				}
				else
				{
					this.audienceDelimiter.M(request.p());
					result = "";
				}
			}
			else if (request.a("InputMessage"))
			{
				if (request.S())
				{
					result = this.inputMessage.f();
				}
				else
				{
					this.inputMessage.M(request.p());
					result = "";
				}
			}
			else if (request.a("OutputMessage") && request.S())
			{
				// OutputMessage, IsSigned and IsEncrypted match only on a read; a write of any of
				// them falls through to base.Qj.
				result = this.GetOutputMessage();
			}
			else if (request.a("ValidateClaimTime"))
			{
				if (request.S())
				{
					result = this.validateClaimTime.ToString();
				}
				else
				{
					this.validateClaimTime = request.b();
					result = "";
				}
			}
			else if (request.a("IsSigned") && request.S())
			{
				// IsSigned is the negation of isEncrypted, so right after Reset it reads "True"
				// and IsEncrypted reads "False".
				result = (!this.isEncrypted).ToString();
			}
			else if (request.a("IsEncrypted") && request.S())
			{
				result = this.isEncrypted.ToString();
			}
			else if (request.a("ExpectedAudience"))
			{
				if (request.S())
				{
					result = this.expectedAudience.f();
				}
				else
				{
					// The Expected options store request.T(), whereas AudienceDelimiter and
					// InputMessage store request.p().
					this.expectedAudience.M(request.T());
					result = "";
				}
			}
			else if (request.a("ExpectedExp"))
			{
				if (request.S())
				{
					result = this.expectedExp.f();
				}
				else
				{
					this.expectedExp.M(request.T());
					result = "";
				}
			}
			else if (request.a("ExpectedIssuer"))
			{
				if (request.S())
				{
					result = this.expectedIssuer.f();
				}
				else
				{
					this.expectedIssuer.M(request.T());
					result = "";
				}
			}
			else if (request.a("ExpectedSubject"))
			{
				if (request.S())
				{
					result = this.expectedSubject.f();
				}
				else
				{
					this.expectedSubject.M(request.T());
					result = "";
				}
			}
			else if (request.a("ExpectedNotBefore"))
			{
				if (request.S())
				{
					result = this.expectedNotBefore.f();
				}
				else
				{
					this.expectedNotBefore.M(request.T());
					result = "";
				}
			}
			else if (request.a("ExpectedIssuedAt"))
			{
				if (request.S())
				{
					result = this.expectedIssuedAt.f();
				}
				else
				{
					this.expectedIssuedAt.M(request.T());
					result = "";
				}
			}
			else if (request.a("ExpectedJWTId"))
			{
				if (request.S())
				{
					result = this.expectedJwtId.f();
				}
				else
				{
					this.expectedJwtId.M(request.T());
					result = "";
				}
			}
			else
			{
				result = base.Qj(request);
			}
			return result;
		}

		/// <summary>
		/// Calls l() on every buffer except audienceDelimiter, empties both lists, restarts both
		/// helpers and sets isEncrypted back to false; validateClaimTime is also kept.
		/// </summary>
		private void Reset()
		{
			this.header.l();
			this.payload.l();
			this.signature.l();
			this.key.l();
			this.algorithm.l();
			this.certificate.l();
			this.identity.l();
			this.inputMessage.l();
			this.outputMessage.l();
			this.rawData.l();
			this.claims.Clear();
			this.headerParameters.Clear();
			this.expectedAudience.l();
			this.expectedExp.l();
			this.expectedIssuer.l();
			this.expectedIssuedAt.l();
			this.expectedNotBefore.l();
			this.expectedSubject.l();
			this.expectedJwtId.l();
			this.encryptor.Restart();
			this.verifier.ResetState();
			this.isEncrypted = false;
		}

		/// <summary>
		/// When k() on outputMessage is zero or less, rawData is returned instead.
		/// </summary>
		private string GetOutputMessage()
		{
			string result;
			if (this.outputMessage.k() <= 0)
			{
				result = this.rawData.f();
			}
			else
			{
				result = this.outputMessage.f();
			}
			return result;
		}

		/// <summary>
		/// The five Report methods forward to QG, Qm, QI, BN and By on the log, in that order, and
		/// drop the call when no SessionLog owner was given.
		/// </summary>
		public void ReportCode(int code, string message)
		{
			if (this.log != null)
			{
				this.log.QG(code, message);
			}
		}

		public void ReportWarning(string name, string value)
		{
			if (this.log != null)
			{
				this.log.Qm(name, value);
			}
		}

		public void ReportInfo(string name, string value)
		{
			if (this.log != null)
			{
				this.log.QI(name, value);
			}
		}

		public void ReportTrace(string name, string value, int level)
		{
			if (this.log != null)
			{
				this.log.BN(name, value, level);
			}
		}

		public void ReportDebug(string name, string value, int level)
		{
			if (this.log != null)
			{
				this.log.By(name, value, level);
			}
		}
	}
}
