using System;

namespace ODataProvider
{


	/// <summary>
	/// Connection Properties and related functionality
	/// </summary>
	internal class ConnectionSession
	{
		private string poolKey;
		private long transferredBytes;
		private int poolSize;
		private bool closed;
		private bool persistentAuth;
		private HttpSession session;


		/// <summary>
		/// Create a newly initialized connection session.
		/// </summary>
		public ConnectionSession(string key, int size)
		{
			poolKey = key;
			this.session = new HttpSession((SessionSettings)null);
			poolSize = size;
			if (poolKey != null && poolKey.Length > 0)
			{
				this.session.Sm("KeepAlive=True");
				this.session.Sm("PreserveConnection=true");
			}
			closed = false;
		}


		/// <summary>
		/// Gets if the session has been marked closed.
		/// </summary>
		public bool IsClosed()
		{
			return this.closed;
		}


		/// <summary>
		/// Get the HTTP connection poolkey.
		/// </summary>
		public string GetUrl()
		{
			return poolKey;
		}


		/// <summary>
		/// Gets the Transferred data size in bytes.
		/// </summary>
		public long GetTransferredBytes()
		{
			return transferredBytes;
		}


		/// <summary>
		/// Gets if the HTTP connection can be reused.
		/// </summary>
		public bool IsReusable()
		{
			return this.session.d() && this.session.E();
		}


		/// <summary>
		/// Gets if the connection is reusable and uses persistent authentication.
		/// </summary>
		public bool IsPersistent()
		{
			return IsReusable() && persistentAuth;
		}


		/// <summary>
		/// Gets the session line.
		/// </summary>
		public string GetSessionLine()
		{
			return this.session.TA();
		}


		/// <summary>
		/// Gets the session headers.
		/// </summary>
		public string GetSessionHeaders()
		{
			return this.session.Tm();
		}


		/// <summary>
		/// Gets the session body.
		/// </summary>
		public string GetSessionBody()
		{
			return this.session.Z();
		}


		/// <summary>
		/// Applies the URL to the session.
		/// </summary>
		public void ApplyUrl(string value)
		{
			this.SetHostFromUrl(value);
			this.session.Sn(value);
		}


		/// <summary>
		/// Adds a header to the session.
		/// </summary>
		public void AddSessionHeader(string value)
		{
			this.session.SB(value);
		}


		/// <summary>
		/// Sets an option of the session.
		/// </summary>
		public void SetSessionOption(string value)
		{
			this.session.SD(value);
		}


		/// <summary>
		/// Gets the underlying HTTP connection.
		/// </summary>
		public HttpSession ConfigureSession(SessionSettings settings)
		{
			this.session.S(settings);
			return this.session;
		}


		/// <summary>
		/// Updates the PoolConnection.
		/// </summary>
		public void ResetTransfer(long bytes)
		{
			if (bytes >= 0L)
			{
				transferredBytes = bytes;
			}
			this.session.S(null);
			this.session.Sm("ResetTransferredData");
			bool hasPersistedAuth = false;
			for (int index = 0; index < this.session.y(); index++)
			{
				string hasPersistedProp = this.session.Sh(index);
				if (hasPersistedProp.Equals("Persistent-Auth"))
				{
					string value = this.session.Su(index);
					hasPersistedAuth = StringUtil2.f(value, "true");
				}
			}
			this.session.P();
			this.session.TE();
			if (hasPersistedAuth)
			{
				this.session.Sm("PostDataAfterNegotiate=false");
				persistentAuth = true;
			}
		}


		/// <summary>
		/// Updates the PoolConnection.
		/// </summary>
		internal void Reset()
		{
			ResetTransfer(0L);
		}


		/// <summary>
		/// Marks this PoolConnection.
		/// </summary>
		internal void MarkClosed()
		{
			closed = true;
		}


		/// <summary>
		/// Sets the PoolConnection Session as closed.
		/// </summary>
		internal void Close()
		{
			try
			{
				this.session.S(null);
				this.session.W(false);
			}
			catch (ErrorCodeException)
			{
			}
		}


		/// <summary>
		/// Sets the hostname and scheme from the URL on the HTTP property.
		/// </summary>
		private void SetHostFromUrl(string value)
		{
			Uri uri = new Uri(value);
			this.session.SC(uri.Host);
			this.session.So(uri.Scheme);
		}
	}
}
