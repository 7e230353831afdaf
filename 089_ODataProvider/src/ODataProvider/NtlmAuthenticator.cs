/*
 * Wraps an NtlmEngine together with request, response, token and scratch buffers, and exposes
 * engine and local settings through FL keys. The state field guards the platform-API switch:
 * SetUsePlatformApi refuses to change the setting while state is non-zero. encodeToken and
 * decodeToken both start true; decodeToken decides whether AppendEncodedBytes also calls
 * tokenBuffer.Z().
 */
namespace ODataProvider
{
	internal sealed class NtlmAuthenticator : Buffers
	{
		private NtlmEngine engine = null;

		private bool encodeToken = false;

		private bool decodeToken = false;

		private bool usePlatformApi = false;

		private int state = 0;

		private AuthenticationContext context = null;

		private ByteBuffer2 requestBuffer = new ByteBuffer2();

		private ByteBuffer2 responseBuffer = new ByteBuffer2();

		private ByteBuffer2 workBuffer = new ByteBuffer2();

		private ByteBuffer2 tokenBuffer = new ByteBuffer2();

		private ByteBuffer2 outputBuffer = new ByteBuffer2();

		private ByteBuffer2 extraBuffer = new ByteBuffer2();

		public NtlmAuthenticator(object owner, object config)
			: base(config)
		{
			if (owner is AuthenticationContext)
			{
				this.context = (AuthenticationContext)owner;
			}
			this.engine = new NtlmEngine(false);
			// Reset runs first so that state is 0 and the SetUsePlatformApi call below cannot
			// raise the busy error.
			this.Reset();
			this.encodeToken = true;
			this.decodeToken = true;
			this.usePlatformApi = false;
			this.SetUsePlatformApi(this.usePlatformApi);
		}

		public void AppendRequest(string value)
		{
			this.requestBuffer.H(value);
		}

		public void AppendResponse(string value)
		{
			this.responseBuffer.H(value);
		}

		/// <summary>
		/// The mapping is inverted: 1 passes false to engine.f, and any other value, 0 included,
		/// passes true.
		/// </summary>
		public void SetSealing(int value)
		{
			if (value == 1)
			{
				this.engine.f(false);
				return;
			}
			this.engine.f(true);
		}

		public void AppendEncodedBytes(byte[] value)
		{
			this.tokenBuffer.E(value);
			if (this.decodeToken)
			{
				this.tokenBuffer.Z();
			}
		}

		/// <summary>
		/// Error 101 is thrown only when the value would actually change while state is non-zero;
		/// setting the current value again always succeeds.
		/// </summary>
		public void SetUsePlatformApi(bool value)
		{
			if (this.state != 0 && this.usePlatformApi != value)
			{
				throw new ProtocolException(101, "Component is busy.");
			}
			this.usePlatformApi = value;
			this.engine.u(this.usePlatformApi);
		}

		/// <summary>
		/// Boolean keys read back as "True" or "False"; writes store the value and return "".
		/// Unlisted keys go to base.FL.
		/// </summary>
		protected internal override string FL(ArgumentReader z)
		{
			if (z.pa("UsePlatformNTLMAPI"))
			{
				if (z.pM())
				{
					if (!this.usePlatformApi)
					{
						return "False";
					}
					return "True";
				}
				else
				{
					// Only a request to turn the platform API on is checked against Buffers.N();
					// turning it off skips that check.
					if (!Buffers.N() && z.pe())
					{
						throw new ProtocolException(702, "UsePlatformNTLMAPI is not supported on this operating system.");
					}
					this.SetUsePlatformApi(z.pe());
				}
			}
			else if (z.pa("Workstation"))
			{
				if (z.pM())
				{
					return this.engine.m();
				}
				this.engine.K(z.pq());
			}
			else if (z.pa("EncodeToken"))
			{
				if (z.pM())
				{
					if (!this.encodeToken)
					{
						return "False";
					}
					return "True";
				}
				else
				{
					this.encodeToken = z.pe();
				}
			}
			else if (z.pa("DecodeToken"))
			{
				if (z.pM())
				{
					if (!this.decodeToken)
					{
						return "False";
					}
					return "True";
				}
				else
				{
					this.decodeToken = z.pe();
				}
			}
			else if (z.pa(""))
			{
				if (z.pM())
				{
					if (!this.engine.H())
					{
						return "False";
					}
					return "True";
				}
				else
				{
					this.engine.S(z.pe());
				}
			}
			else
			{
				return base.FL(z);
			}
			return "";
		}

		private void Reset()
		{
			this.requestBuffer.d();
			this.responseBuffer.d();
			this.outputBuffer.d();
			this.tokenBuffer.d();
			this.workBuffer.d();
			this.extraBuffer.d();
			this.state = 0;
		}
	}
}
