namespace DataAccess
{
	/// <summary>Class indicating a reverse tunnel channel.</summary>
	internal sealed class ForwardedChannel : SshChannel
	{
		internal ForwardedChannel(SshTransport transport, string name, string type) : base(transport, name, type)
		{
		}

		public override object Clone()
		{
			throw new EdiException(702, "Clone is not supported by SSHRTChannel.");
		}

		private string connectedAddress = "";

		/// <summary>Sets the name of the targeted communication host.</summary>
		/// <param name="value">Name of the targeted communication host.</param>
		public void SetConnectedAddress(string value)
		{
			connectedAddress = value;
		}

		private int connectedPort;

		/// <summary>Sets the port number needed for communication at the client end.</summary>
		/// <param name="value">Port number.</param>
		public void SetConnectedPort(int value)
		{
			connectedPort = value;
		}

		private string originatorAddress = "";

		/// <summary>Stores the host that originated the connection.</summary>
		/// <param name="value">Name of originating host.</param>
		public void SetOriginatorAddress(string value)
		{
			originatorAddress = value;
		}

		private int originatorPort;

		/// <summary>Sets the port on the host that the connection originated from.</summary>
		/// <param name="value">Port number.</param>
		public void DecreaseWindowSize(int value)
		{
			originatorPort = value;
		}

		private string boundHost = "";

		/// <summary>Gets the targeted communication host.</summary>
		/// <returns>Name of the communication host for this channel.</returns>
		public string GetReceiveWindow()
		{
			return boundHost;
		}

		/// <summary>Sets the targeted communication host.</summary>
		/// <param name="value">Name of the communication host for this channel.</param>
		public void SetBoundHost(string value)
		{
			boundHost = value;
		}

		private int boundPort;

		/// <summary>Gets the port number associated with the communication host.</summary>
		/// <returns>A port number.</returns>
		public int GetBoundPort()
		{
			return boundPort;
		}

		/// <summary>Sets the port number associated with the communication host.</summary>
		/// <param name="value">The port number.</param>
		public void Consume(int value)
		{
			boundPort = value;
		}
	}
}
