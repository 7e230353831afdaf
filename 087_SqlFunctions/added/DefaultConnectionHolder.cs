namespace SqlFunctions
{
	/// <summary>
	/// The engine connection that the ADO.NET connection holds and that ConnectionPool hands out; the
	/// pool marks it idle, in use, stale or broken.
	/// </summary>
	internal class DefaultConnectionHolder : ProviderConnection2
	{
		public static int StateIdle = 0;
		public static int StateInUse = 1;
		public static int StateStale = 2;
		public static int StateBroken = 3;

		private int state = StateIdle;

		public DefaultConnectionHolder(string name) : base(name)
		{
		}

		public int GetState()
		{
			return this.state;
		}

		public void SetState(int state)
		{
			this.state = state;
		}
	}
}
