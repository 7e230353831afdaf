/*
 * Wraps an As2Sender. The constructor creates it with this object as callback target, the given
 * owner or this as owner, and a set of default settings. SendCommand and SendRequest give the
 * sender a certificate, built as a CertificateHandle from one string or from store type, store,
 * password and subject. GetSetting returns ProcessSetting's answer for a configuration string.
 * These three operations rethrow EdiException as ConnectionRefusedException. The On* methods pass
 * their arguments unchanged to the listener.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace DataAccess
{
	internal partial class MessageClient : MessageClientBase, ICallbackSink, IDisposable
	{
		private As2Sender sender;

		private IMessageListener listener;

		public MessageClient() : this(null)
		{
		}

		public MessageClient(IMessageListener listener) : this(listener, null)
		{
		}

		/// <summary>
		/// Defaults include 3DES as encryption algorithm, sha-256 as signature algorithm,
		/// compression format 0, OAEP and PSS off, and a signed-receipt options string; most other
		/// string settings start empty. An EdiException during this setup is caught and not
		/// rethrown.
		/// </summary>
		public MessageClient(IMessageListener listener, object owner)
		{
			this.listener = listener;
			try
			{
				this.sender = new As2Sender(this, owner ?? this);
				this.sender.SetAs2From("");
				this.sender.SetAs2To("");
				this.sender.SetEncryptionCertFile("");
				this.sender.SetCompressionFormat(0);
				this.sender.SetEncryptionAlgorithm("3DES");
				this.sender.SetResendFileKey("");
				this.sender.SetLoggerPath("");
				this.sender.SetReceiptDeliveryOption("");
				this.sender.SetDispositionOptionsFromHash("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
				this.sender.SetDispositionNotificationTo("");
				this.sender.SetOriginalMic("");
				this.sender.SetResendDirectory("");
				this.sender.SetSignatureAlgorithm("sha-256");
				this.sender.nu(0);
				this.sender.SetSubject("");
				this.sender.rc(60);
				this.sender.ad("");
				this.sender.SetUseOaep(false);
				this.sender.SetUsePss(false);
				this.sender.OH("IPWorks EDI AS2Sender Component - www.nsoftware.com");
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Disposes the sender and clears the field, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.sender != null)
			{
				this.sender.Dispose();
				this.sender = null;
			}
		}

		/// <summary>
		/// Wraps the string in a CertificateHandle and passes it to SetCertificate.
		/// </summary>
		public void SendCommand(string value)
		{
			try
			{
				this.sender.SetCertificate(new CertificateHandle(value));
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// The store-based overload; it also ends in SetCertificate.
		/// </summary>
		public void SendRequest(int storeType, string store, string password, string subject)
		{
			try
			{
				this.sender.SetCertificate(new CertificateHandle(storeType, store, password, subject));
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
				return this.sender.ProcessSetting(configuration);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// Each callback forwards to the listener unchanged, or does nothing when there is none.
		/// </summary>
		public virtual void OnTransferStatus(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.f(code, text);
			}
		}

		public virtual void OnProcessed(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.L(code, text);
			}
		}

		public virtual void OnCompleted(int code)
		{
			if (this.listener != null)
			{
				this.listener.f(code);
			}
		}

		public virtual void OnPartHeader(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.K(code, text);
			}
		}

		public virtual void OnSubject(string name, string value)
		{
			if (this.listener != null)
			{
				this.listener.V(name, value);
			}
		}

		public virtual void OnContentBlock(string name, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.e(name, data);
			}
		}

		public virtual void OnSignedMessage(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (this.listener != null)
			{
				this.listener.f(first, second, third, fourth, fifth, flag);
			}
		}

		public virtual void OnReceiptBody(string first, string second, string third, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.f(first, second, third, data);
			}
		}

		public virtual void OnMdnReceived(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (this.listener != null)
			{
				this.listener.Y(data, first, second, third, flags);
			}
		}

		public virtual void OnError(string message)
		{
			if (this.listener != null)
			{
				this.listener.L(message);
			}
		}

		public virtual void OnCountChange(int count)
		{
			if (this.listener != null)
			{
				this.listener.K(count);
			}
		}

		public virtual void OnDataChunk(int code, long position, int length, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.L(code, position, length, data);
			}
		}
	}
}
