using EvdeFen.Sql;

namespace SqlFunctions
{
	internal static partial class AsteriskExpander
	{
		/// <summary>r(parser, columns, executor, excludePseudoColumns): SELECT * spelled out from the columns already read,
		/// as 088's readable twin WildcardExpander.ExpandSelect(parser, tableCache, executor, excludePseudoColumns) does
		/// (its ExpandStatement, X's twin, passes true; its DataAccess.DataAccessBase.cs passes false where SqlFunctions.DataAccessBase.cs does).
		/// With the flag, X (087's WildcardExpander leaves pseudo columns out); without it the pseudo columns are spelled
		/// out too: the expander is given each column without its IsPseudoColumn mark (it reads only the names).</summary>
		public static SqlParser r(SqlParser parser, TypedHashtable<string, ColumnInfoCollection> tableColumns, SqlStatementExecutor executor, bool excludePseudoColumns)
		{
			if (excludePseudoColumns || tableColumns == null)
			{
				return X(parser, tableColumns, executor);
			}
			TypedHashtable<string, ColumnInfoCollection> named = new TypedHashtable<string, ColumnInfoCollection>();
			ItemEnumerator keys = tableColumns.GetKeyReader();
			while (keys.lA())
			{
				string key = (string)keys.lV();
				ColumnInfo[] columns = tableColumns.Get(key).ToArray();
				ColumnInfo[] plain = new ColumnInfo[columns.Length];
				for (int i = 0; i < columns.Length; i++)
				{
					ColumnInfo c = columns[i];
					plain[i] = new MetaInfo(c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableAlias(), c.GetColumnName(), c.GetColumnAlias(), c.GetDataType(), c.GetBinaryDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(), c.GetIsHidden(), c.GetIsNullable(), c.GetIsReadonly(), c.GetIsKey(), c.GetIsAutoIncrement(), c.GetDescription(), c.GetReference(), null);
				}
				named.Put(key, new ColumnInfoCollection(plain));
			}
			return X(parser, named, executor);
		}
	}
}
