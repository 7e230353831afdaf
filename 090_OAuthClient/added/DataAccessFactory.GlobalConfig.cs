using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The engine options of the process that apply when a connection gives none (GlobalConfig, read by RESTCommandBuilder
	/// for the identifier quotes, RESTProviderFactory, RetryingRequestExecutor and the OAuth refresh): like 087's ConfigHost,
	/// no caller sets one, so each read gives its default. The rest of DataAccessFactory stands in src/OAuthClient.ListViewsAndXPath.cs
	/// (its class got the word partial), whose OptionBuilder is another store: none of the options it sets is read here.
	/// </summary>
	internal partial class DataAccessFactory
	{
		public static readonly DbOptionBuilder GlobalConfig = new DbOptionBuilder();
	}
}
