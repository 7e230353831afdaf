namespace OAuthClient
{
	internal partial class DataStatement
	{
		// Whether the statement runs apart from the thread of the incoming request (IDataStatement).
		private bool disableThreading;

		public void SetDisableThreading(bool disableThreading)
		{
			this.disableThreading = disableThreading;
		}

		public bool GetDisableThreading()
		{
			return disableThreading;
		}
	}
}
