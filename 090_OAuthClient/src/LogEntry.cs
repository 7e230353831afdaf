namespace OAuthClient
{
	/// <summary>
	/// Immutable value holding a log level number together with its message text.
	/// </summary>
	internal struct LogEntry
	{
		public LogEntry(int a, string b)
		{
			level = a;
			message = b;
		}

        public int Level()
		{
			return level;
		}

        public string Message()
		{
			return message;
		}

        private string message;
        private int level;
    }
}
