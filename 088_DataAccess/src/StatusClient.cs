/*
 * Wraps an AsyncSessionConnector. The constructor creates it with this object as callback target,
 * the given owner or this as owner, and a long list of defaults. SendCommand and SendRequest pass
 * it a CertificateHandle built from one string or from store type, store, password and subject.
 * GetSetting returns ProcessSetting's answer. EdiException from these three operations is rethrown
 * as ConnectionRefusedException, and each On* method forwards to the listener.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	internal partial class StatusClient : IAsyncSessionListener, ICallbackSink, IDisposable
	{
		private AsyncSessionConnector connector;

		private IStatusListener listener;

		public StatusClient() : this(null)
		{
		}

		public StatusClient(IStatusListener listener) : this(listener, null)
		{
		}

		/// <summary>
		/// Defaults include version 1.0, 3 retries, a timeout of 60 and logging on. The strings
		/// 3DES, sha-256 and a signed-receipt options string go to short-named members, and most
		/// others start empty. An EdiException during setup is caught and not rethrown.
		/// </summary>
		public StatusClient(IStatusListener listener, object owner)
		{
			this.listener = listener;
			try
			{
				this.connector = new AsyncSessionConnector(this, owner ?? this);
				this.connector.SetLogOptions("");
				this.connector.SetRootPath("");
				this.connector.SetVersion("1.0");
				this.connector.M(0);
				this.connector.J("3DES");
				this.connector.S("");
				this.connector.WM("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
				this.connector.WJ("");
				this.connector.Wq("");
				this.connector.SetLogging(true);
				this.connector.SetDomainName("");
				this.connector.SetRoot("");
				this.connector.SendCommandText("");
				this.connector.pp("sha-256");
				this.connector.nu(0);
				this.connector.SetRetries(3);
				this.connector.pO("");
				this.connector.SetTimeout(60);
				this.connector.SetUsername("");
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Disposes the connector and clears the field, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.connector != null)
			{
				this.connector.Dispose();
				this.connector = null;
			}
		}

		/// <summary>
		/// Both certificate overloads end in ApplyOptions; this one builds the handle from a single
		/// string.
		/// </summary>
		public void SendCommand(string value)
		{
			try
			{
				this.connector.ApplyOptions(new CertificateHandle(value));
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
				this.connector.ApplyOptions(new CertificateHandle(storeType, store, password, subject));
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
				return this.connector.ProcessSetting(configuration);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// Each callback forwards its arguments unchanged, and does nothing when no listener was
		/// supplied.
		/// </summary>
		public virtual void OnFileReady(string name, int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.f(name, code, text);
			}
		}

		public virtual void OnStreamEnd(string name, string path, bool flag, long size, string text)
		{
			if (this.listener != null)
			{
				this.listener.f(name, path, flag, size, text);
			}
		}

		public virtual void OnSignalCode(int code)
		{
			if (this.listener != null)
			{
				this.listener.Y(code);
			}
		}

		public virtual void OnDetail(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.Y(code, text);
			}
		}

		public virtual void OnRawData(string name, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.i(name, data);
			}
		}

		public virtual void OnNoteText(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.U(code, text);
			}
		}

		public virtual void OnMdnReceived(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (this.listener != null)
			{
				this.listener.L(data, first, second, third, flags);
			}
		}

		public virtual void OnError(string message)
		{
			if (this.listener != null)
			{
				this.listener.i(message);
			}
		}

		public virtual void OnCounterValue(int value)
		{
			if (this.listener != null)
			{
				this.listener.U(value);
			}
		}

		public virtual void OnFrameData(int code, long position, int length, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.Y(code, position, length, data);
			}
		}
	}
}
