/*
 * Wraps a ZeroModeStream engine for block-cipher work. The constructor creates the engine with
 * this object as callback target and applies defaults. The setters pass mode, padding, key, IV and
 * data to it, and the compute and finish calls return its results. Mode and padding can be set by
 * number or by a case-insensitive name mapped to that number. The configuration, data and compute
 * operations rethrow EdiException as ConnectionRefusedException; GetResult does not. OnError and
 * OnProgress forward to the listener when one exists.
 */
using System;

namespace DataAccess
{
	internal class BlockCipher : ICipher, ICipherEvents, IDisposable
	{
		private ZeroModeStream engine;

		private ICipherListener listener;

		public BlockCipher() : this(null)
		{
		}

		public BlockCipher(ICipherListener listener) : this(listener, null)
		{
		}

		/// <summary>
		/// The defaults go through the same engine calls that SetModeValue uses (0, which SetMode
		/// maps from CBC), that SetKey, SetIv and AppendData use (empty arrays), and that
		/// SetPaddingValue uses (0, which SetPadding maps from PKCS7). An EdiException during this
		/// setup is caught and not rethrown.
		/// </summary>
		public BlockCipher(ICipherListener listener, object owner)
		{
			this.listener = listener;
			try
			{
				this.engine = new ZeroModeStream(this, owner ?? this);
				this.engine.D(0);
				this.engine.E("");
				this.engine.U(new byte[0]);
				this.engine.T(new byte[0]);
				this.engine.a(new byte[0]);
				this.engine.Ia("");
				this.engine.g("");
				this.engine.S(false);
				this.engine.C(0);
				this.engine.J(false);
			}
			catch (EdiException)
			{
			}
		}

		public void Dispose()
		{
			if (this.engine != null)
			{
				this.engine.Dispose();
				this.engine = null;
			}
		}

		public void SetModeValue(int mode)
		{
			try
			{
				this.engine.D(mode);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// ToUpper makes the name case-insensitive: cbc becomes CBC and maps to 0. A null or
		/// unknown name raises EdiException inside the try, so callers receive
		/// ConnectionRefusedException. What SetModeValue throws is not an EdiException, so it
		/// passes through unchanged.
		/// </summary>
		public void SetMode(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
				case "CBC":
					this.SetModeValue(0);
					return;
				case "ECB":
					this.SetModeValue(1);
					return;
				case "OFB":
					this.SetModeValue(2);
					return;
				case "CFB":
					this.SetModeValue(3);
					return;
				case "CTS":
					this.SetModeValue(4);
					return;
				case "8OFB":
					this.SetModeValue(5);
					return;
				case "GCM":
					this.SetModeValue(6);
					return;
				case "8CFB":
					this.SetModeValue(7);
					return;
				case "CTR":
					this.SetModeValue(8);
					return;
				case "XTS":
					this.SetModeValue(9);
					return;
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public void SetKey(byte[] key)
		{
			try
			{
				this.engine.U(key);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public void SetIv(byte[] iv)
		{
			try
			{
				this.engine.T(iv);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public void AppendData(byte[] data)
		{
			try
			{
				this.engine.a(data);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// Hands StringUtil2.a's result for the given range to the same engine call AppendData
		/// uses.
		/// </summary>
		public void AppendSegment(byte[] data, int offset, int count)
		{
			try
			{
				this.engine.a(StringUtil2.a(data, offset, count));
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// The text goes through TextEncoder2.Y, together with a value read from the engine, before
		/// it is appended like AppendData.
		/// </summary>
		public void AppendText(string text)
		{
			try
			{
				this.engine.a(TextEncoder2.Y(text, this.engine.LX()));
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// Unlike the other engine calls, an exception from this one is not converted.
		/// </summary>
		public byte[] GetResult()
		{
			return this.engine.D();
		}

		public void SetPaddingValue(int padding)
		{
			try
			{
				this.engine.C(padding);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// Same scheme as SetMode; for example, pkcs7 maps to 0 and none to 2.
		/// </summary>
		public void SetPadding(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
				case "PKCS7":
					this.SetPaddingValue(0);
					return;
				case "ZEROS":
					this.SetPaddingValue(1);
					return;
				case "NONE":
					this.SetPaddingValue(2);
					return;
				case "ANSIX923":
					this.SetPaddingValue(3);
					return;
				case "ISO10126":
					this.SetPaddingValue(4);
					return;
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public string ProcessString(string value)
		{
			try
			{
				return this.engine.Qj(value);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public void Finish()
		{
			try
			{
				this.engine.fS();
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public byte[] ComputeBlock(byte[] data, bool last)
		{
			try
			{
				return this.engine.V(data, last);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public void ResetState()
		{
			try
			{
				this.engine.z();
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public byte[] ComputeFinal(byte[] data, bool last)
		{
			try
			{
				return this.engine.f(data, last);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// Forwards only when a listener was supplied; OnProgress does the same.
		/// </summary>
		public virtual void OnError(int code, string description)
		{
			if (this.listener != null)
			{
				this.listener.G(code, description);
			}
		}

		public virtual void OnProgress(long bytesProcessed, int percent)
		{
			if (this.listener != null)
			{
				this.listener.b(bytesProcessed, percent);
			}
		}
	}
}
