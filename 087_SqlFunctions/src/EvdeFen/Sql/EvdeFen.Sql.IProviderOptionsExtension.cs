namespace EvdeFen.Sql
{
	/// <summary>
	/// This interface is used to extend the available options.
	/// </summary>
	public interface IProviderOptionsExtension
    {
		/// <summary>
		/// This method will initialize the ProviderOptionsExtension object.
		/// </summary>
		void Initialize();
		/// <summary>
		/// This method will provides the access to the IDataConnection object this ProviderOptionsExtension object at.
		/// </summary>
		IDataConnection GetDataConnection();
        /// <summary>
        /// This method will get the value according to the given DbOptions.
        /// </summary>
		/// <param name="dboption">the DbOptions object to get the value</param>
		/// <returns>the value according to the given DbOptions</returns>
        object GetConfig(DbOptions dboption);
    }
}
