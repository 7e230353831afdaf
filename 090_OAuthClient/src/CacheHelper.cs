global using ColumnMatcher = OAuthClient.CacheHelper;
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's TableOperations as TableReplicator and its writers and backups call it (ColumnMatcher is TeradataProvider's name of it).
	internal static class CacheHelper
	{
		// 087 NamesMatch.
		public static bool S(string first, string second, bool caseSensitive) => caseSensitive ? (first != null ? first.Equals(second) : second == null) : StringUtil2.kC(first, second);

		// 087 FindColumnIndex.
		public static int M(ColumnInfo[] columns, string name, bool caseSensitive)
		{
			for (int i = 0; columns != null && i < columns.Length; i++)
			{
				if (S(columns[i].GetColumnName(), name, caseSensitive)) return i;
			}
			return -1;
		}

		// 087's BulkCacheWriter.NormalizeColumns: a copy of the columns named by their aliases.
		public static ColumnInfo[] S(ColumnInfo[] columns, DataAccessBase cache)
		{
			ColumnInfo[] result = new ColumnInfo[columns.Length];
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo c = columns[i];
				string columnName = c.GetColumnAlias() ?? c.GetColumnName();
				string tableName = c.GetTableAlias() ?? c.GetTableName();
				result[i] = ColumnInfo.CreateFrom(c, c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), tableName, tableName, columnName, columnName, c.GetDataType(), c.GetBinaryDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(), c.GetIsHidden(), c.GetIsNullable(), c.GetIsReadonly(), c.GetIsKey(), c.GetIsAutoIncrement(), c.GetDescription(), c.GetReference());
			}
			return result;
		}

		// No 087 twin (TableReplicator.Replicate around the schema work): S opens the cache transaction when the options use one, O commits it, j rolls it back and logs the error, x rolls back what an unfinished step left open.
		public static void S(DataAccessBase cache, bool schema, bool useTransaction, ILogger logger)
		{
			if (useTransaction) cache.BeginTransaction();
		}

		public static void O(DataAccessBase cache, bool schema, bool useTransaction, ILogger logger)
		{
			if (useTransaction) cache.CommitTransaction();
		}

		public static void j(DataAccessBase cache, bool schema, bool useTransaction, ILogger logger, Exception ex)
		{
			logger?.Log(DataAccessBase.ame, LogCategory.SqlTransaction.WithLabel(cache.UA()), "Unable to prepare the table schema. Error: " + StringUtil2.wZ(ex), Array.Empty<object>());
			if (useTransaction) cache.RollbackTransaction();
		}

		public static void x(DataAccessBase cache, bool finished)
		{
			if (!finished) cache.RollbackTransaction();
		}

		// 087 DeleteAllRows.
		public static void c(DataAccessBase cache, SqlTable table) => Execute(cache, "DELETE FROM " + cache.BuildTableName(table));

		// 087 DropTable and RenameTable.
		public static void Drop(DataAccessBase cache, SqlTable table) => Execute(cache, "DROP TABLE " + cache.BuildTableName(table));
		public static void Rename(DataAccessBase cache, SqlTable table, SqlTable newTable) => Execute(cache, "ALTER TABLE " + cache.BuildTableName(table) + " RENAME TO " + cache.hQ(newTable.GetName()));

		// 087 CreateTable: a table of the given type (and ON COMMIT kind) with nullable columns (no keys when a is 1).
		public static void d(DataAccessBase cache, SqlTable table, ColumnInfo[] columns, string tableType, string commitType, CastContext options)
		{
			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			foreach (ColumnInfo column in columns)
			{
				SqlColumnDefinition definition = ColumnDefinitionFactory.P(column);
				definition.IsNullable = true;
				if (options.a == 1) definition.IsKey = false;
				definitions.Add(definition);
			}
			SqlCreateTableStatement statement = new SqlCreateTableStatement(null);
			statement.SetTable(table);
			statement.SetTableType(tableType);
			statement.SetCommitType(commitType);
			statement.SetColumnDefinition(definitions);
			Execute(cache, SqlBuilder.CreateBuilder("Sqlite").Build(statement));
		}

		// 087 IsKeyColumn: with a pseudo key (apg 1) the columns named in api, else the column's key flag.
		public static bool H(ColumnInfo column, CastContext options)
		{
			if (options.apg != 1) return column.GetIsKey();
			return options.api != null && Array.Exists(options.api, name => StringUtil2.kC(column.GetColumnName(), name));
		}

		// Runs a statement without values on the cache as its text (the engine's parser reads no DDL).
		public static void Execute(DataAccessBase cache, string sql) => cache.ExecuteText(sql);
	}
}
