/*
 * Reports the key columns of one table as index rows. Exec reads the catalog, schema and table
 * inputs and asks the context's "connection" object for column metadata. It then pushes one output
 * item per key column, marked as key and unique, under an index name built from that column. Any
 * failure is rethrown as a "Core" exception that wraps the original.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class ListIndexesOperation : MIRORELOperation
	{
		private MIRORELContext context;

		private IConnection connection;

		public string Info()
		{
			return null;
		}

		public void Exec(MIRORELContext ctx)
		{
			context = ctx;
			connection = (IConnection)ctx.GetObject("connection");
			string catalogName = context.GetInput("catalogName");
			string schemaName = context.GetInput("schemaName");
			string tableName = context.GetInput("tableName");
			try
			{
				ColumnQueryOptions options = new ColumnQueryOptions();
				EvdeFen.Sql.ColumnInfo[] array = connection.GetColumns(catalogName, schemaName, tableName, options);
				int i = 0;
				int num = array.Length;
				while (i < num)
				{
					EvdeFen.Sql.ColumnInfo columnInfo = array[i];
					if (columnInfo.GetIsKey())
					{
						// Outputs are set field by field, and PushItem emits them as one row;
						// non-key columns produce no row.
						ctx.SetOutput("IndexName", ProviderUtilities.BuildIndexName(columnInfo));
						ctx.SetOutput("ColumnName", columnInfo.GetColumnName());
						ctx.SetOutput("BaseCatalogName", columnInfo.GetCatalogName());
						ctx.SetOutput("BaseSchemaName", columnInfo.GetSchemaName());
						ctx.SetOutput("TableName", columnInfo.GetTableName());
						ctx.SetOutput("IsKey", "true");
						ctx.SetOutput("IsUnique", "true");
						ctx.SetOutput("IndexType", 3.ToString());
						ctx.PushItem();
					}
					i++;
				}
				return;
			}
			catch (System.Exception ex)
			{
				throw new MIRORELException("Core", StringUtil2.GetMessage(ex), ex);
			}
		}
	}
}
