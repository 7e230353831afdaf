using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The members of IDataMetadata that EvdeFen.Sql compiles from 089 beside 087's three, as 088's MetadataProvider gives
	/// them: the parameters of a procedure with its return value (088's flags are its GetProcedureParametersAll's, 087's
	/// GetAllProcedureParameters), and the connection's catalog and schema.
	/// </summary>
	internal partial class MetadataProvider
	{
		public SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure)
		{
			return this.connection.GetAllProcedureParameters(catalog, schema, procedure);
		}

		public string GetDefaultCatalog()
		{
			return this.connection.GetCatalogName();
		}

		public string GetDefaultSchema()
		{
			return this.connection.GetSchemaName();
		}
	}

	internal static partial class AsteriskExpander
	{
		/// <summary>Columns only, as 088's CachedMetadata gives no procedure parameters: no procedures, catalog or schema.</summary>
		private sealed partial class TableColumnsMetadata
		{
			public SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure)
			{
				return new SpParameterInfo[0];
			}

			public string GetDefaultCatalog()
			{
				return null;
			}

			public string GetDefaultSchema()
			{
				return null;
			}
		}
	}
}
