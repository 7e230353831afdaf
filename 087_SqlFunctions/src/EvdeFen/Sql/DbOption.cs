using System;

namespace EvdeFen.Sql
{
	/// <summary>
	/// This DbOption class provide all configurations which are the defined from data access implementation at 
	/// runtime. This permit this information to be configured and evaluated by the selective integrator rules.
	/// </summary>
	public sealed class DbOption
	{
		public bool SourceResolvesAliases;
		
		public bool SupportsAccessMultipleIdSelect;
		
		public string[] PreferredDateFormats;
		
		public string[] ServerSideFunctions;
		
		public bool HasDynamicProperty;
		
		public bool SourceResolvesConstantColumns;
		
		public bool AllowMultipleConnections;
		
		public string[] SqlCap;
		
		public bool SupportTransaction;

        /// <summary>
        /// Initializes a new instance of the DbOption class.Build the DbOption object from the DbOptionBuilder object. 
        /// This constructor should be called only from DbOptionBuilder objects.
        /// </summary>
        /// <param name="builder">DbOptionBuilder object</param>
        public DbOption(DbOptionBuilder builder)
        {

            // Each boolean option falls back to false when it is unset or was stored as something
            // other than a bool.
            SourceResolvesAliases = builder.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false);

            SupportsAccessMultipleIdSelect = builder.GetConfigAsBoolean(DbOptions.SupportsAccessMultipleIdSelect, false);

            // An unset or non-array value becomes an empty array, so this field is never null
            // after construction.
            PreferredDateFormats = builder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new String[0]);

            // The one-argument overload also defaults to an empty array, so this field is never
            // null either.
            ServerSideFunctions = builder.GetConfigAsStringArray(DbOptions.ServerSideFunctions);

            HasDynamicProperty = builder.GetConfigAsBoolean(DbOptions.HasDynamicProperty, false);

            SourceResolvesConstantColumns = builder.GetConfigAsBoolean(DbOptions.SourceResolvesConstantColumns, false);

            SupportTransaction = builder.GetConfigAsBoolean(DbOptions.SupportTransaction, false);

            // These two are not read from the builder; every instance gets the same fixed values.
            AllowMultipleConnections = true;
            SqlCap = null;
        }

        /// <summary>
        /// Gets a value indicating whether the catalog supports aliases. 
        /// </summary>
        /// <returns>True if the datasource resolves aliases , otherwise on .The default is false.</returns>
        public bool GetSourceResolvesAliases()
        {
            return SourceResolvesAliases;
        }

        /// <summary>
        /// Gets a value indicating whether the catalog supports aliases in GroupBy clause
        /// </summary>
        /// <returns>If the data source supports multiple Ids in aggregate query </returns>
        public bool GetSupportsAccessMultipleIdSelect()
        {
            return SupportsAccessMultipleIdSelect;
        }

        /// <summary>
        /// Gets the supported Date formats of the datasource.
        /// </summary>
        /// <returns>The list of date formats.</returns>
        public string[] GetPreferredDateFormats()
        {
            return PreferredDateFormats;
        }

        /// <summary>
        /// Gets the set of whitelisted server-side functions
        /// </summary>
        /// <returns> The server-side functions set </returns>
        public string[] GetServerSideFunctions()
        {
            return ServerSideFunctions;
        }

        /// <summary>
        /// Gets if the interface has any dynamic properties.
        /// </summary>
        /// <returns>The dynamic property attribute. True if any property is dynamic.</returns>
        public bool GetHasDynamicProperty()
        {
            return HasDynamicProperty;
        }

        /// <summary>
        /// Gets if the query returns column values that don't mapped to columns.
        /// </summary>
        /// <returns>True if columns are resolved and returns unmapped columns.</returns>
        public bool GetSourceResolvesConstantColumns()
        {
            return SourceResolvesConstantColumns;
        }
    }
}
