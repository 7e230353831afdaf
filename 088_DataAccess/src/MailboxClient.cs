/*
 * Wraps a MailboxCore. The constructor creates the core with this object as callback target and
 * the given owner, or this when none is given, then applies four defaults. SendCommand and
 * SendRequest build a CertificateHandle from a string or from store details and pass it to the
 * core. GetSetting returns the core's answer for a configuration string. EdiException from those
 * three operations becomes ConnectionRefusedException, and the On* methods relay events to the
 * listener.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace DataAccess
{
	internal class MailboxClient : MailboxClientBase, ICallbackSink, IDisposable
	{
		private MailboxCore core;

		private IMailboxListener listener;

		public MailboxClient() : this(null)
		{
		}

		public MailboxClient(IMailboxListener listener) : this(listener, null)
		{
		}

		/// <summary>
		/// An EdiException while creating or configuring the core is caught and not rethrown.
		/// </summary>
		public MailboxClient(IMailboxListener listener, object owner)
		{
			this.listener = listener;
			try
			{
				this.core = new MailboxCore(this, owner ?? this);
				this.core.em(0);
				this.core.vX("");
				this.core.nu(0);
				this.core.rc(60);
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Disposes the core and clears the field, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.core != null)
			{
				this.core.Dispose();
				this.core = null;
			}
		}

		public void SendCommand(string value)
		{
			try
			{
				this.core.es(new CertificateHandle(value));
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// Store type, store, password and subject form one CertificateHandle, passed to the same
		/// core call as SendCommand.
		/// </summary>
		public void SendRequest(int storeType, string store, string password, string subject)
		{
			try
			{
				this.core.es(new CertificateHandle(storeType, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public string GetSetting(string configuration)
		{
			try
			{
				return this.core.Qj(configuration);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// With no listener, this and every other callback below return without effect; otherwise
		/// the arguments pass through unchanged.
		/// </summary>
		public virtual void OnStatusChanged(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.S(code, text);
			}
		}

		public virtual void OnFileReceived(string name, int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.f(name, code, text);
			}
		}

		public virtual void OnHeaderReceived(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.C(code, text);
			}
		}

		public virtual void OnPartStarted(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.Q(code, text);
			}
		}

		public virtual void OnEntryEnd(string name, int code)
		{
			if (this.listener != null)
			{
				this.listener.M(name, code);
			}
		}

		public virtual void OnDocumentReceived(int code, string name, string text)
		{
			if (this.listener != null)
			{
				this.listener.A(code, name, text);
			}
		}

		public virtual void OnSignedReceipt(string name, int code, string text, int status, string detail, int[] values)
		{
			if (this.listener != null)
			{
				this.listener.d(name, code, text, status, detail, values);
			}
		}

		public virtual void OnMessageSent(string name, int code, string text, int status, string detail)
		{
			if (this.listener != null)
			{
				this.listener.T(name, code, text, status, detail);
			}
		}

		public virtual void OnTransmissionStatus(string name, int code, string text, int status, string detail, int first, int second)
		{
			if (this.listener != null)
			{
				this.listener.a(name, code, text, status, detail, first, second);
			}
		}

		public virtual void OnMdnReceived(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (this.listener != null)
			{
				this.listener.X(data, first, second, third, flags);
			}
		}

		public virtual void OnError(string message)
		{
			if (this.listener != null)
			{
				this.listener.D(message);
			}
		}
	}
}
