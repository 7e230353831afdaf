namespace OAuthClient
{
	/// <summary>
	/// What only src/AmqpConnection.cs (out) calls of an AMQP link: its session (Ef sets it when the link is attached, cR
	/// gives it) and En's alerts 2 (the socket that would block) and 3 (the socket written again). Out of the build with
	/// its caller (the csproj removes this file).
	/// </summary>
	internal sealed partial class Consumer
	{
		public void Ef(ChannelState value) { this.session = value; }

		public ChannelState cR() { return this.session; }

		partial void Alert(int alert)
		{
			if (alert == 2)
			{
				this.held |= 2;
			}
			else if (alert == 3)
			{
				this.held &= ~2;
			}
		}
	}
}
