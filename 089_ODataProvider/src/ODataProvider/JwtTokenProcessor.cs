/*
 * Holds the working state for one JWT operation in byte buffers: token parts, claim values,
 * expected-claim values and input and output messages. It also holds a logger forwarder and a
 * writer forwarder built from the same owner and config. FL routes configuration keys to both
 * forwarders, to one of them, to local buffers, or to the base class. Notifications reach the
 * owner only when it is a LogTarget. Reset clears the per-token state but not the audience
 * delimiter or validateClaimTime.
 */
namespace ODataProvider
{
	internal sealed class JwtTokenProcessor : Buffers
	{
		private LoggerForwarder logForwarder = null;

		private WriterForwarder writerForwarder = null;

		private ByteBuffer2 rawOutput = new ByteBuffer2();

		private ByteBuffer2 inputMessage = new ByteBuffer2();

		private ByteBuffer2 outputMessage = new ByteBuffer2();

		private ByteBuffer2 header = new ByteBuffer2();

		private ByteBuffer2 payload = new ByteBuffer2();

		private ByteBuffer2 signature = new ByteBuffer2();

		private ByteBuffer2 issuer = new ByteBuffer2();

		private ByteBuffer2 audience = new ByteBuffer2();

		private ByteBuffer2 subject = new ByteBuffer2();

		private ByteBuffer2 nonce = new ByteBuffer2();

		private ObjectList2 claimList = new ObjectList2();

		private ObjectList2 headerList = new ObjectList2();

		private ByteBuffer2 expectedAudience = new ByteBuffer2();

		private ByteBuffer2 expectedExp = new ByteBuffer2();

		private ByteBuffer2 expectedIssuer = new ByteBuffer2();

		private ByteBuffer2 expectedSubject = new ByteBuffer2();

		private ByteBuffer2 expectedNotBefore = new ByteBuffer2();

		private ByteBuffer2 expectedIssuedAt = new ByteBuffer2();

		private ByteBuffer2 expectedJwtId = new ByteBuffer2();

		/// <summary>
		/// Decides which forwarder answers reads of the shared keys in FL; IsSigned is reported as
		/// its negation.
		/// </summary>
		private bool isEncrypted = false;

		private ByteBuffer2 audienceDelimiter = new ByteBuffer2();

		private bool validateClaimTime = false;

		/// <summary>
		/// Set only when the constructor's owner is a LogTarget; while it is null, VL and every
		/// Notify method do nothing.
		/// </summary>
		private LogTarget target = null;

		public JwtTokenProcessor(object owner, object config)
			: base(config)
		{
			if (owner is LogTarget)
			{
				this.target = (LogTarget)owner;
			}
			this.logForwarder = new LoggerForwarder(owner, config);
			this.writerForwarder = new WriterForwarder(owner, config);
			// Reset leaves every buffer and both forwarders empty. The ";" delimiter is set
			// afterwards and is not touched by Reset.
			this.Reset();
			this.audienceDelimiter.H(";");
			this.validateClaimTime = false;
		}

		public void AppendHeader(string value)
		{
			this.header.H(value);
		}

		public void AppendPayload(string value)
		{
			this.payload.H(value);
		}

		public void AppendSignature(string value)
		{
			this.signature.H(value);
		}

		public void AppendIssuer(string value)
		{
			this.issuer.H(value);
		}

		public void AppendAudience(string value)
		{
			this.audience.H(value);
		}

		public void AppendSubject(string value)
		{
			this.subject.H(value);
		}

		public void AppendNonce(string value)
		{
			this.nonce.H(value);
		}

		public void SetDebugLevel(int level)
		{
			this.logForwarder.A(level);
		}

		public void SetTraceLevel(int level)
		{
			this.logForwarder.o(level);
		}

		public void SetWriterLevel(int level)
		{
			this.writerForwarder.f(level);
		}

		/// <summary>
		/// WriteString reaches only the logger forwarder, whereas WriteBytes and WriteText send the
		/// value to both forwarders.
		/// </summary>
		public void WriteString(string value)
		{
			this.logForwarder.H(value);
		}

		public void WriteBytes(byte[] value)
		{
			this.logForwarder.Q(value);
			this.writerForwarder.E(value);
		}

		public void WriteText(string value)
		{
			this.logForwarder.j(value);
			this.writerForwarder.N(value);
		}

		public void AppendRaw(string value)
		{
			this.rawOutput.H(value);
		}

		/// <summary>
		/// Each key is handled in pairs. When r.pM() is true the current value is returned;
		/// otherwise the value from r is stored and "" is returned at the end. Unmatched keys go to
		/// base.FL.
		/// </summary>
		protected internal override string FL(ArgumentReader r)
		{
			// These keys exist on both forwarders. A read is answered by the writer forwarder
			// unless isEncrypted is set, in which case the logger forwarder answers. A write is
			// passed to both.
			if (r.pa("CloseInputStreamAfterProcess") || r.pa("CloseOutputStreamAfterProcess") || r.pa("KeyEncoding") || r.pa("StrictValidation") || r.pa("SerializationMethod") || r.pa("RawHeader"))
			{
				if (r.pM())
				{
					if (!this.isEncrypted)
					{
						return this.writerForwarder.FL(r);
					}
					return this.logForwarder.FL(r);
				}
				this.logForwarder.FL(r);
				this.writerForwarder.FL(r);
			}
			else
			{
				// Keys known only to the logger forwarder, for both reads and writes; the next
				// group is known only to the writer forwarder.
				if (r.pa("PBES2Count") || r.pa("PBES2SaltLength") || r.pa("CompressionAlgorithm") || r.pa("PartyUInfo") || r.pa("PartyVInfo"))
				{
					return this.logForwarder.FL(r);
				}
				if (r.pa("IssuerCerts") || r.pa("IncludeCertificateFormat") || r.pa("AllowedSigningAlgorithms"))
				{
					return this.writerForwarder.FL(r);
				}
				if (r.pa("AudienceDelimiter"))
				{
					if (r.pM())
					{
						return this.audienceDelimiter.N();
					}
					// AudienceDelimiter and InputMessage store r.pc(), whereas the Expected* keys
					// below store r.pq().
					this.audienceDelimiter.H(r.pc());
				}
				else if (r.pa("InputMessage"))
				{
					if (r.pM())
					{
						return this.inputMessage.N();
					}
					this.inputMessage.H(r.pc());
				}
				else
				{
					// OutputMessage, IsSigned and IsEncrypted answer only reads; a write to any of
					// them falls through every later check to base.FL.
					if (r.pa("OutputMessage") && r.pM())
					{
						return this.GetOutputMessage();
					}
					if (r.pa("ValidateClaimTime"))
					{
						if (r.pM())
						{
							return this.validateClaimTime.ToString() ?? "";
						}
						this.validateClaimTime = r.pe();
					}
					else
					{
						if (r.pa("IsSigned") && r.pM())
						{
							return (!this.isEncrypted).ToString() ?? "";
						}
						if (r.pa("IsEncrypted") && r.pM())
						{
							return this.isEncrypted.ToString() ?? "";
						}
						if (r.pa("ExpectedAudience"))
						{
							if (r.pM())
							{
								return this.expectedAudience.N();
							}
							this.expectedAudience.H(r.pq());
						}
						else if (r.pa("ExpectedExp"))
						{
							if (r.pM())
							{
								return this.expectedExp.N();
							}
							this.expectedExp.H(r.pq());
						}
						else if (r.pa("ExpectedIssuer"))
						{
							if (r.pM())
							{
								return this.expectedIssuer.N();
							}
							this.expectedIssuer.H(r.pq());
						}
						else if (r.pa("ExpectedSubject"))
						{
							if (r.pM())
							{
								return this.expectedSubject.N();
							}
							this.expectedSubject.H(r.pq());
						}
						else if (r.pa("ExpectedNotBefore"))
						{
							if (r.pM())
							{
								return this.expectedNotBefore.N();
							}
							this.expectedNotBefore.H(r.pq());
						}
						else if (r.pa("ExpectedIssuedAt"))
						{
							if (r.pM())
							{
								return this.expectedIssuedAt.N();
							}
							this.expectedIssuedAt.H(r.pq());
						}
						else
						{
							if (!r.pa("ExpectedJWTId"))
							{
								return base.FL(r);
							}
							if (r.pM())
							{
								return this.expectedJwtId.N();
							}
							this.expectedJwtId.H(r.pq());
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Clears every token part, claim and header list, expected value and message buffer,
		/// resets both forwarders and clears isEncrypted.
		/// </summary>
		private void Reset()
		{
			this.header.d();
			this.payload.d();
			this.signature.d();
			this.issuer.d();
			this.audience.d();
			this.subject.d();
			this.nonce.d();
			this.inputMessage.d();
			this.outputMessage.d();
			this.rawOutput.d();
			this.claimList.Clear();
			this.headerList.Clear();
			this.expectedAudience.d();
			this.expectedExp.d();
			this.expectedIssuer.d();
			this.expectedIssuedAt.d();
			this.expectedNotBefore.d();
			this.expectedSubject.d();
			this.expectedJwtId.d();
			this.logForwarder.H();
			this.writerForwarder.E();
			this.isEncrypted = false;
		}

		/// <summary>
		/// Returns outputMessage when outputMessage.f() is positive, and otherwise falls back to
		/// rawOutput, the buffer that AppendRaw feeds.
		/// </summary>
		private string GetOutputMessage()
		{
			if (this.outputMessage.f() > 0)
			{
				return this.outputMessage.N();
			}
			return this.rawOutput.N();
		}

		public override void VL(int level, string message)
		{
			if (this.target != null)
			{
				this.target.Fk(level, message);
			}
		}

		/// <summary>
		/// Error, warning, progress and detail notifications map to the target's FD, Fp, GU and GG
		/// respectively.
		/// </summary>
		public void NotifyError(string name, string value)
		{
			if (this.target != null)
			{
				this.target.FD(name, value);
			}
		}

		public void NotifyWarning(string name, string value)
		{
			if (this.target != null)
			{
				this.target.Fp(name, value);
			}
		}

		public void NotifyProgress(string name, string value, int count)
		{
			if (this.target != null)
			{
				this.target.GU(name, value, count);
			}
		}

		public void NotifyDetail(string name, string value, int count)
		{
			if (this.target != null)
			{
				this.target.GG(name, value, count);
			}
		}
	}
}
