/*
 * Keeps the buffers and flags for an NTLM exchange and passes mode, workstation and platform-API
 * choices on to an owned NtlmAuthHandler. HandleOption reads or writes these settings by name.
 * ApplyPlatformApi guards the platform switch with busyState, which ResetState returns to zero.
 */
namespace DataAccess
{
	internal sealed partial class NtlmAuthenticator : EmptyBytes
	{
		private NtlmConfig config;

		private NtlmAuthHandler handler;

		private ByteBuffer2 workstation = new ByteBuffer2();

		private ByteBuffer2 token = new ByteBuffer2();

		private ByteBuffer2 outputToken = new ByteBuffer2();

		private ByteBuffer2 inputBytes = new ByteBuffer2();

		private ByteBuffer2 challenge = new ByteBuffer2();

		private ByteBuffer2 response = new ByteBuffer2();

		private bool encodeToken;

		private bool decodeToken;

		private bool usePlatformApi;

		private int busyState;

		/// <summary>
		/// The handler must exist before ApplyPlatformApi runs. ResetState sets busyState to 0
		/// first, so the initial switch to false cannot hit the busy check.
		/// </summary>
		public NtlmAuthenticator(object owner, object settings)
			: base(settings)
		{
			if (owner is NtlmConfig)
			{
				this.config = (NtlmConfig)owner;
			}
			this.handler = new NtlmAuthHandler(false);
			this.ResetState();
			this.encodeToken = true;
			this.decodeToken = true;
			this.usePlatformApi = false;
			this.ApplyPlatformApi(this.usePlatformApi);
		}

		public void AppendWorkstation(string value)
		{
			this.workstation.M(value);
		}

		public void AppendToken(string value)
		{
			this.token.M(value);
		}

		/// <summary>
		/// Only mode 1 passes false to handler.x; any other value, such as 0 or 2, passes true.
		/// </summary>
		public void SetMode(int mode)
		{
			if (mode == 1)
			{
				this.handler.x(false);
			}
			else
			{
				this.handler.x(true);
			}
		}

		/// <summary>
		/// The bytes go into inputBytes through b(), and o() is then called on it only while
		/// decodeToken is set.
		/// </summary>
		public void AppendBytes(byte[] data)
		{
			this.inputBytes.b(data);
			if (this.decodeToken)
			{
				this.inputBytes.o();
			}
		}

		/// <summary>
		/// Throws EdiException 0x65 only when busyState is non-zero and the value would change;
		/// applying the current value again while busy is allowed.
		/// </summary>
		public void ApplyPlatformApi(bool enabled)
		{
			if (this.busyState != 0 && this.usePlatformApi != enabled)
			{
				throw new EdiException(0x65, "Component is busy.");
			}
			this.usePlatformApi = enabled;
			this.handler.i(this.usePlatformApi);
		}

		protected internal string HandleOption(SettingRequest request)
		{
			string result;
			if (request.a("UsePlatformNTLMAPI"))
			{
				if (request.S())
				{
					if (!this.usePlatformApi)
					{
						result = "False";
					}
					else
					{
						result = "True";
					}
				}
				else
				{
					// Turning the platform API on is refused with 0x2BE when EmptyBytes.x() is
					// false. Turning it off skips that check but can still fail the busy check.
					if (!EmptyBytes.x() && request.b())
					{
						throw new EdiException(0x2BE, "UsePlatformNTLMAPI is not supported on this operating system.");
					}
					this.ApplyPlatformApi(request.b());
					result = "";
				}
			}
			else if (request.a("Workstation"))
			{
				// Workstation is read from and written to the handler, not the workstation buffer
				// of this class.
				if (request.S())
				{
					result = this.handler.D();
				}
				else
				{
					this.handler.U(request.T());
					result = "";
				}
			}
			else if (request.a("EncodeToken"))
			{
				if (request.S())
				{
					if (!this.encodeToken)
					{
						result = "False";
					}
					else
					{
						result = "True";
					}
				}
				else
				{
					this.encodeToken = request.b();
					result = "";
				}
			}
			else if (request.a("DecodeToken"))
			{
				if (request.S())
				{
					if (!this.decodeToken)
					{
						result = "False";
					}
					else
					{
						result = "True";
					}
				}
				else
				{
					this.decodeToken = request.b();
					result = "";
				}
			}
			else if (request.a(""))
			{
				if (request.S())
				{
					if (!this.handler.g())
					{
						result = "False";
					}
					else
					{
						result = "True";
					}
				}
				else
				{
					this.handler.Y(request.b());
					result = "";
				}
			}
			else
			{
				result = base.Qj(request);
			}
			return result;
		}

		private void ResetState()
		{
			this.workstation.l();
			this.token.l();
			this.challenge.l();
			this.inputBytes.l();
			this.outputToken.l();
			this.response.l();
			this.busyState = 0;
		}
	}
}
