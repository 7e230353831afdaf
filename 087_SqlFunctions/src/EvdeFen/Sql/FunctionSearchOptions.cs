namespace EvdeFen.Sql
{
	/// <summary>
	/// Search what type of function is applicable.
	/// </summary>
	public class FunctionSearchOptions
	{
		// Search Option
		public const int SEARCH_OPTION_AUTO = 0;

		// Search the function in the client middle tier only.
        public const int SEARCH_OPTION_CLIENT = 1;

		// Search the function on the server the queries are resident on.
        public const int SEARCH_OPTION_SERVER = 2;
	}
}
