namespace DataAccess
{
	/// <summary>
	/// The connection host's members under the short names the statement executors call on it: the same names that
	/// they call on ProviderConnection, its implementer (`ProviderConnection.Names.cs`), each over the host's own
	/// member of that shape (an option or setting with its default, the time formats, the date format, a session, the
	/// event hub, an option's value, an instance of a type).
	/// </summary>
	internal partial interface IConnectionHost
	{
		bool yN(EvdeFen.Sql.DbOptions option, bool defaultValue) => GetBoolOption(option, defaultValue);
		bool Nd(string name, bool defaultValue) => GetBoolSetting(name, defaultValue);
		int NZ(string name, int defaultValue) => GetIntSetting(name, defaultValue);
		EvdeFen.Sql.SourceDataTimeFormats rB() => GetTimeFormats();
		string rt() => GetDateFormat();
		ISessionAccess QK(bool forceNew) => CreateSession(forceNew);
		ResultSetState HG() => GetEventHub();
		object Qv(EvdeFen.Sql.DbOptions option) => GetOption(option);
		object QQ(System.Type type) => CreateInstance(type);
	}
}
