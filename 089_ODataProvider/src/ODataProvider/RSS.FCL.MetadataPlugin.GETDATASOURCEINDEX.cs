/*
 * Reports a table's key columns as index rows on the stream context, one row for each key column.
 */
using System;
namespace ODataProvider
{
	internal class ListIndexesProcedure : CommandBase
	{
		private IStreamContext context;

		private ODataConnection2 connection;

		public string GetDescription()
		{
			return null;
		}

		/// <summary>
		/// Reads the connection and the catalog, schema and table names from the context, fetches
		/// the column infos, and for each key column writes one row through hz and pY, marked as
		/// unique. Any failure is wrapped in a ConnectorException with category "Core".
		/// </summary>
		public void Execute(IStreamContext context)
		{
			this.context = context;
			this.connection = (ODataConnection2)context.DV("connection");
			string catalogName = this.context.pp("catalogName");
			string schemaName = this.context.pp("schemaName");
			string tableName = this.context.pp("tableName");
			try
			{
				FieldFlags flags = new FieldFlags();
				EvdeFen.Sql.ColumnInfo[] columns = this.connection.GetColumnInfos(catalogName, schemaName, tableName, flags);
				int i = 0;
				int num = columns.Length;
				while (i < num)
				{
					EvdeFen.Sql.ColumnInfo column = columns[i];
					if (column.GetIsKey())
					{
						context.hz("IndexName", HashUtil.WW(column));
						context.hz("ColumnName", column.GetColumnName());
						context.hz("BaseCatalogName", column.GetCatalogName());
						context.hz("BaseSchemaName", column.GetSchemaName());
						context.hz("TableName", column.GetTableName());
						context.hz("IsKey", "true");
						context.hz("IsUnique", "true");
						// Produces the text "3".
						context.hz("IndexType", 3.ToString() + string.Empty);
						context.pY();
					}
					i++;
				}
			}
			catch (Exception ex)
			{
				throw new ConnectorException("Core", StringUtil.CJ(ex), ex);
			}
		}
	}
}
