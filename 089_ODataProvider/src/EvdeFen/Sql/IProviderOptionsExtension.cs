namespace EvdeFen.Sql
{
    ///<summary>
    //A extension for configuring a CData ADO.NET Provider that apply a ref-api.
    ///</summary>
    public interface IProviderOptionsExtension
    {
        /// <summary>
        /// Initialize the setting for provider to use
        /// </summary>
        void Initialize();
        /// <summary>
        ///  Gets the IDataConnection object for the provider to connect to the data source consumed with this extension.
        /// </summary>
        /// <returns>The IDataConnection object for the provider to connect to the data source.</returns>
        IDataConnection GetDataConnection();
        /// <summary>
        /// Gets the config settings in key, value
        /// </summary>
        /// <param name="dboption">option the dboption</param>
        /// <returns>the value</returns>
        object GetConfig(DbOptions dboption);
    }
}
