using EvdeFen.Sql;

namespace OAuthClient
{
	// A copy of src/OAuthClient.9.cs's field OptionBuilder (that file is out): it goes when that file builds.
	internal partial class DataAccessFactory
	{
		/// <summary>The engine options of the process under the name ProviderUtilities gives them (GlobalConfig).</summary>
		public static DbOptionBuilder OptionBuilder { get { return GlobalConfig; } }
	}
}
