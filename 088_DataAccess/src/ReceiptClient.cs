/*
 * Wraps an AS2Receiver. The constructor creates it with this object as callback target, the given
 * owner or this as owner, and five default settings. SendCommand and SendRequest set the signer
 * certificate from a CertificateHandle built from one string or from store details. GetSetting
 * returns GetOrSetOption's answer. EdiException from these three operations is rethrown as
 * ConnectionRefusedException, and the On* methods forward events to the listener.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	internal class ReceiptClient : ReceiptClientBase, ICallbackSink, IDisposable
	{
		private AS2Receiver receiver;

		private IReceiptListener listener;

		public ReceiptClient() : this(null)
		{
		}

		public ReceiptClient(IReceiptListener listener) : this(listener, null)
		{
		}

		/// <summary>
		/// PSS starts off and the other defaults are empty strings. An EdiException during setup is
		/// caught and not rethrown.
		/// </summary>
		public ReceiptClient(IReceiptListener listener, object owner)
		{
			this.listener = listener;
			try
			{
				this.receiver = new AS2Receiver(this, owner ?? this);
				this.receiver.V("");
				this.receiver.R("");
				this.receiver.SetRequestHeaders("");
				this.receiver.SetRequestFileName("");
				this.receiver.SetUsePss(false);
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Disposes the receiver and clears the field, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.receiver != null)
			{
				this.receiver.Dispose();
				this.receiver = null;
			}
		}

		/// <summary>
		/// Wraps the string in a CertificateHandle for SetSignerCertificate.
		/// </summary>
		public void SendCommand(string value)
		{
			try
			{
				this.receiver.SetSignerCertificate(new CertificateHandle(value));
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		public void SendRequest(int storeType, string store, string password, string subject)
		{
			try
			{
				this.receiver.SetSignerCertificate(new CertificateHandle(storeType, store, password, subject));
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
				return this.receiver.GetOrSetOption(configuration);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// Like every callback here, this forwards its arguments unchanged and does nothing without
		/// a listener.
		/// </summary>
		public virtual void OnRequestStarted(string name, string value)
		{
			if (this.listener != null)
			{
				this.listener.Q(name, value);
			}
		}

		public virtual void OnRequestEnded(string name, string value)
		{
			if (this.listener != null)
			{
				this.listener.P(name, value);
			}
		}

		public virtual void OnSignatureVerified(string name, string value, bool[] flags)
		{
			if (this.listener != null)
			{
				this.listener.v(name, value, flags);
			}
		}

		public virtual void OnErrorCode(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.e(code, text);
			}
		}

		public virtual void OnBodyReceived(string name, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.d(name, data);
			}
		}

		public virtual void OnHeaderParsed(string first, string second, string third, string fourth)
		{
			if (this.listener != null)
			{
				this.listener.l(first, second, third, fourth);
			}
		}

		public virtual void OnAttachmentReceived(string first, string second, string third, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.n(first, second, third, data);
			}
		}

		public virtual void OnMdnReceived(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (this.listener != null)
			{
				this.listener.l(data, first, second, third, flags);
			}
		}

		public virtual void OnError(string message)
		{
			if (this.listener != null)
			{
				this.listener.P(message);
			}
		}
	}
}
