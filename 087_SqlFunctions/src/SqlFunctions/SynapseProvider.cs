/*
 * Replication data access that keeps a single key column in rewritten statements and adjusts parse
 * options when a result has several keys. IsSynapseProvider is false whenever StringUtil2.ge holds
 * for the name; otherwise it tests the name against two values through StringUtil2.cF.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SynapseProvider : ReplicationDataAccess
	{

		internal static byte[] ScratchBuffer;

		public SynapseProvider(IDataConnection connection) : base(connection)
		{
		}

		public override ValidationResult ApplyColumnTypeChanges(IResultSet resultSet, SqlTable table, ParseOptions options)
		{
			int keyCount = 0;
			ColumnInfo[] columns = resultSet.GetMetadata();
			if (columns != null)
			{
				foreach (ColumnInfo column in columns)
				{
					if (column.GetIsKey())
					{
						keyCount++;
					}
				}
			}
			// With two or more key columns in the result metadata, a zero offset is raised to 1
			// before the base handles the column types. A nonzero offset is left as it is.
			if (keyCount > 1 && options.offset == 0)
			{
				options.offset = 1;
			}
			return base.ApplyColumnTypeChanges(resultSet, table, options);
		}

		protected internal override string GetProviderName()
		{
			return "CDATASynapse";
		}

		protected internal override CatalogSchemaModifier CreateQueryModifier()
		{
			return new SingleKeyModifier(this, true, true);
		}

		public static bool IsSynapseProvider(string providerName)
		{
			return !StringUtil2.ge(providerName) && (StringUtil2.cF(providerName, "synapse") || StringUtil2.cF(providerName, "System.Data.CData.AzureSynapse"));
		}
	}
}
