/*
 * Wraps a SessionConnector behind a smaller interface. The constructor creates the connector with
 * this object as callback target and applies default settings. SendCommand and SendRequest hand it
 * a CertificateHandle built either from one string or from store details. GetSetting passes a
 * configuration string through and returns the answer. EdiException from these three operations is
 * rethrown as ConnectionRefusedException, and each On* method forwards its arguments unchanged to
 * the listener.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	internal class DocumentClient : ISessionListener, ICallbackSink, IDisposable
	{
		private SessionConnector connector;

		private IDocumentListener listener;

		public DocumentClient() : this(null)
		{
		}

		public DocumentClient(IDocumentListener listener) : this(listener, null)
		{
		}

		/// <summary>
		/// owner defaults to this object. Defaults include 3 retries, a timeout of 60 and logging
		/// on, with empty strings elsewhere. An EdiException while applying them is caught and not
		/// rethrown, so construction does not fail on it.
		/// </summary>
		public DocumentClient(IDocumentListener listener, object owner)
		{
			this.listener = listener;
			try
			{
				this.connector = new SessionConnector(this, owner ?? this);
				this.connector.SetTimeoutText("1.0");
				this.connector.R("");
				this.connector.SetTargetName("");
				this.connector.SetLogging(true);
				this.connector.SetDomain("");
				this.connector.SetRoot("");
				this.connector.SendCommand("");
				this.connector.Pg(new byte[0]);
				this.connector.PW("");
				this.connector.x(0);
				this.connector.SetRetries(3);
				this.connector.SetTimeout(60);
				this.connector.SetServer("");
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Disposes the connector and clears the field, so a second call does nothing.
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
		/// Builds a CertificateHandle from the single string and passes it to ApplyOptions.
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

		/// <summary>
		/// Store type, store, password and subject go into one CertificateHandle, which reaches the
		/// same ApplyOptions call as SendCommand.
		/// </summary>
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
				return this.connector.GetOrSetOption(configuration);
			}
			catch (EdiException ex)
			{
				throw new ConnectionRefusedException(ex);
			}
		}

		/// <summary>
		/// The listener is optional; without one, this and every other callback here returns
		/// without effect.
		/// </summary>
		public virtual void OnFileStatus(string name, int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.E(name, code, text);
			}
		}

		public virtual void OnEndOfFile(string name, string path, bool flag, long size, string text)
		{
			if (this.listener != null)
			{
				this.listener.f(name, path, flag, size, text);
			}
		}

		public virtual void OnCounter(int count)
		{
			if (this.listener != null)
			{
				this.listener.f(count);
			}
		}

		public virtual void OnLineReceived(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.f(code, text);
			}
		}

		public virtual void OnChunkReceived(string name, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.L(name, data);
			}
		}

		public virtual void OnInfo(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.K(code, text);
			}
		}

		public virtual void OnAttachment(string first, string second, string third, byte[] data)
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
				this.listener.L(data, first, second, third, flags);
			}
		}

		public virtual void OnError(string message)
		{
			if (this.listener != null)
			{
				this.listener.L(message);
			}
		}

		public virtual void OnProgressValue(int value)
		{
			if (this.listener != null)
			{
				this.listener.K(value);
			}
		}

		public virtual void OnDataBlock(int code, long position, int length, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.L(code, position, length, data);
			}
		}
	}
}
