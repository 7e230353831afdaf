namespace OAuthClient
{
	/// <summary>
	/// Per-response state; Reset puts the flags, status code and header fields back to their
	/// initial values before the next response.
	/// </summary>
	internal sealed class ResponseState
	{
		private bool isOpen = false;
		private bool isClosed = false;
		private bool isDone = false;
		private bool isFailed = false;
		/// <summary>
		/// 0 means no status has been recorded, since a real HTTP status is never 0.
		/// </summary>
		private int statusCode = 0;
		private int attempt = 0;
		private ByteBuffer headerName = new ByteBuffer();
		private ByteBuffer headerValue = new ByteBuffer();
		private ByteBuffer headerSuffix = new ByteBuffer();

		// Initializes all fields to their defaults.
		public ResponseState()
		{
			// The constructor uses Reset so the initial state and the reset state cannot drift
			// apart.
			Reset();
		}

		/// <summary>Reset all fields to their initial state.</summary>
		public void Reset()
		{
			isOpen = false;
			isClosed = false;
			isDone = false;
			isFailed = false;
			statusCode = 0;
			attempt = 0;
			headerName.o();
			headerValue.o();
			headerSuffix.o();
		}

		/// <summary>Returns stored value.</summary>
		public string HeaderName()
		{
			return headerName.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetHeaderName(string aa)
		{
			headerName.B(aa);
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetOpen(bool aa)
		{
			isOpen = aa;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetClosed(bool aa)
		{
			isClosed = aa;
		}

		/// <summary>Returns stored value.</summary>
		public bool IsDone()
		{
			return isDone;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetDone(bool aa)
		{
			isDone = aa;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetFailed(bool aa)
		{
			isFailed = aa;
		}

		/// <summary>Returns stored value.</summary>
		public int StatusCode()
		{
			return statusCode;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetStatusCode(int aa)
		{
			statusCode = aa;
		}

		/// <summary>Returns stored value.</summary>
		public string HeaderValue()
		{
			return headerValue.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetHeaderValue(string aa)
		{
			headerValue.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string HeaderSuffix()
		{
			return headerSuffix.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetHeaderSuffix(string aa)
		{
			headerSuffix.B(aa);
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetAttempt(int aa)
		{
			attempt = aa;
		}

		/// <summary>Creates a shallow copy of this object.</summary>
		/// <returns>a copy of this object.</returns>
		public object Snapshot()
		{
			// Shallow copy: the header buffers are shared, so changing a header on the copy also
			// changes it on the original.
			return MemberwiseClone();
		}
	}
}
