namespace OAuthClient
{
	// 087's RealDbDataAccessBase.DataSourceDescriptor as MySqlDataAccess keeps a row of SYS_FOREIGNKEYS: q the column, T the
	// referenced catalog, R the referenced schema, u the referenced table, v the referenced column.
	internal sealed class ForeignKeyColumn
	{
		public string q, T, R, u, v;

		public ForeignKeyColumn(string column, string catalog, string schema, string table, string referencedColumn)
		{
			q = column;
			T = catalog;
			R = schema;
			u = table;
			v = referencedColumn;
		}
	}
}
