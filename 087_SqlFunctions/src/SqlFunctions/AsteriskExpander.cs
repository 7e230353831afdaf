using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// SELECT * spelled out as the columns of its tables, as the statements, the cache and the data-access wrapper ask before
	/// they read a result by column: the query is copied and 087's WildcardExpander (the stage of AsteriskExpandNormalizer,
	/// with source tables expanded) runs over it with the columns of a source, by table: the connection of the statement
	/// executor (j, through MetadataProvider), the columns already read for the statement's tables (X: a table's columns under
	/// its name in lower case, as the callers put them), or the columns of a result (d). A wildcard whose table has no columns
	/// there stays as it is; the parser given is handed back when nothing was expanded (the callers compare the two), else a
	/// parser of the expanded copy. An expansion's error (an ambiguous column of a subquery) is thrown.
	/// </summary>
	internal static partial class AsteriskExpander
	{
		public static SqlParser j(SqlParser parser, SqlStatementExecutor executor)
		{
			return Expand(parser, new MetadataProvider(executor.Connection));
		}

		public static SqlParser X(SqlParser parser, TypedHashtable<string, ColumnInfoCollection> tableColumns, SqlStatementExecutor executor)
		{
			return Expand(parser, new TableColumnsMetadata(tableColumns));
		}

		public static SqlParser d(SqlParser parser, IResultSet resultSet)
		{
			SqlTable table = parser.GetStatement() == null ? null : parser.GetStatement().GetTable();
			TypedHashtable<string, ColumnInfoCollection> columns = new TypedHashtable<string, ColumnInfoCollection>();
			if (table != null && table.GetName() != null && resultSet != null)
			{
				columns.Put(table.GetName().ToLower(), new ColumnInfoCollection(resultSet.GetMetadata()));
			}
			return Expand(parser, new TableColumnsMetadata(columns));
		}

		private static SqlParser Expand(SqlParser parser, IDataMetadata metadata)
		{
			SqlStatement statement = parser.GetStatement();
			if (!(statement is SqlQueryStatement))
			{
				return parser;
			}
			SqlStatement copy = (SqlStatement)statement.Clone();
			List<System.Exception> errors = new List<System.Exception>();
			new WildcardExpander(null, errors, true).Apply(copy, metadata);
			if (errors.Count > 0)
			{
				throw errors[0];
			}
			return ((SqlQueryStatement)copy).IsAsteriskQuery() && copy.GetColumns().Size() == statement.GetColumns().Size() ? parser : new SqlParser(copy);
		}

		/// <summary>The columns of tables read already, by table name in lower case (no tables or views of their own).</summary>
		private sealed partial class TableColumnsMetadata : IDataMetadata
		{
			private readonly TypedHashtable<string, ColumnInfoCollection> tableColumns;

			public TableColumnsMetadata(TypedHashtable<string, ColumnInfoCollection> tableColumns)
			{
				this.tableColumns = tableColumns;
			}

			public ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table)
			{
				ColumnInfoCollection columns = table == null || this.tableColumns == null ? null : this.tableColumns.Get(table.ToLower());
				return columns == null ? new ColumnInfo[0] : columns.ToArray();
			}

			public TableInfo[] GetTableMetadata(string catalog, string schema, string table)
			{
				return new TableInfo[0];
			}

			public TableInfo[] GetViewMetadata(string catalog, string schema, string table)
			{
				return new TableInfo[0];
			}
		}
	}
}
