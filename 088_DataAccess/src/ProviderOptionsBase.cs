/*
 * Holds the data connection for an options extension and picks which option builder answers
 * configuration requests, using the AppConfig.l builder when no keyed one exists.
 */
using EvdeFen.Sql;

namespace DataAccess {
	internal abstract class ProviderOptionsBase : IProviderOptionsExtension, ISupportConnection {

		// The connection the options extension is attached to.
  private IDataConnection connection;

		// Storage for option builders.
  private KeyValueMap<string, DbOptionBuilder> optionBuilders;

		public abstract void Initialize();

		protected internal abstract string GetOptionsKey();

		/// <summary>
		/// Must run before a lookup with a non-null options key, since the builder map is created
		/// here; each call starts a fresh empty map.
		/// </summary>
		public void SetConnection(IDataConnection target) {
			this.connection = target;
			optionBuilders = new KeyValueMap<string,DbOptionBuilder>();
		}

		public IDataConnection GetConnection() {
			return connection;
		}

	  public IDataConnection GetDataConnection()
	  {
	    return connection;
	  }

	  public object GetConfig(DbOptions option) {
   return GetOptionBuilder().GetConfigAsObject(option);
		}

  protected internal DbOptionBuilder GetOptionBuilder() {
   string key = GetOptionsKey();
   // A null key, or one with no registered builder, uses AppConfig.l.
   if (key != null && optionBuilders.ContainsKey(key))
   {
    return optionBuilders.J(key);
   }
   return AppConfig.l;
		}

}

}
