using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's BulkTransferBase: writes the rows of a result into a cache table, row by row through parameterised statements
	// (087's ExecuteRow path; its DataAdapter batches, bulk copier and staging tables are not held here). c is SetOptions,
	// E the flag TableReplicator hands over (continue after a failed row), n Transfer, P GetPendingKeys.
	internal abstract class RowWriter
	{
		protected internal DataAccessBase Cache;
		protected internal ILogger Logger;
		protected internal int BatchSize;
		protected internal TableReplicator Owner;
		protected internal bool ContinueOnError = true;
		protected internal VariableDictionary<string, object> Pending;

		protected RowWriter(DataAccessBase cache, ILogger logger, int batchSize) { Cache = cache; Logger = logger; BatchSize = batchSize; }

		public void c(TableReplicator owner) => Owner = owner;
		public void E(bool continueOnError) => ContinueOnError = continueOnError;
		public VariableDictionary<string, object> P() => Pending;

		public abstract ReplicationResult n(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options);

		// The destination columns the column map fills.
		protected static List<ColumnInfo> Mapped(ColumnInfo[] columns, int[] map)
		{
			List<ColumnInfo> mapped = new List<ColumnInfo>();
			for (int i = 0; i < map.Length; i++) if (map[i] != -1) mapped.Add(columns[map[i]]);
			return mapped;
		}

		protected string Name(ColumnInfo column) => Cache.hQ(column.GetColumnName());

		// 087's BuildInsertSql: INSERT INTO t (c0, ...) VALUES (@p0, ...).
		protected string InsertSql(SqlTable table, List<ColumnInfo> columns, List<ColumnInfo> parameters)
		{
			parameters.AddRange(columns);
			return "INSERT INTO " + Cache.BuildTableName(table) + " (" + string.Join(", ", columns.ConvertAll(Name)) + ") VALUES (" + string.Join(", ", columns.ConvertAll(x => "@p" + columns.IndexOf(x))) + ")";
		}

		// 087's DuplicateUpdateStrategy.BuildUpdateSql: the key columns in WHERE, the others in SET.
		protected string UpdateSql(SqlTable table, List<ColumnInfo> columns, List<ColumnInfo> parameters)
		{
			List<string> set = new List<string>(), where = new List<string>();
			foreach (ColumnInfo column in columns) if (!column.GetIsKey()) { set.Add(Name(column) + " = @p" + parameters.Count); parameters.Add(column); }
			foreach (ColumnInfo column in columns) if (column.GetIsKey()) { where.Add(Name(column) + " = @p" + parameters.Count); parameters.Add(column); }
			return set.Count == 0 || where.Count == 0 ? null : "UPDATE " + Cache.BuildTableName(table) + " SET " + string.Join(", ", set) + " WHERE " + string.Join(" AND ", where);
		}

		// 087's DeleteStrategy: the rows equal to the source row on every given column.
		protected string DeleteSql(SqlTable table, List<ColumnInfo> columns, List<ColumnInfo> parameters)
		{
			parameters.AddRange(columns);
			return "DELETE FROM " + Cache.BuildTableName(table) + " WHERE " + string.Join(" AND ", columns.ConvertAll(x => Name(x) + " = @p" + columns.IndexOf(x)));
		}

		// 087's TransferRows/ExecuteRow: runs each statement for every row, the parameters taken from the row's values of
		// their columns; a statement after the first runs only when the one before it changed no row (an update, then an
		// insert). With keys given, a row whose key came before is not written but kept in Pending (087's pendingKeys).
		protected ReplicationResult WriteRows(IResultSet rows, CastContext options, List<ColumnInfo> keys, List<ColumnInfo> mapped, params KeyValuePair<string, List<ColumnInfo>>[] statements)
		{
			ReplicationResult result = new ReplicationResult();
			ColumnInfo[] source = rows.GetMetadata();
			HashSet<string> seen = new HashSet<string>();
			if (keys != null && keys.Count > 0) Pending = new VariableDictionary<string, object>();
			while (rows.Next())
			{
				if (Pending != null)
				{
					string key = string.Join("\u0001", keys.ConvertAll(x => Convert.ToString(Value(rows, source, x, options))));
					if (!seen.Add(key))
					{
						Pending.Put(key, mapped.ConvertAll(x => Value(rows, source, x, options)).ToArray());
						Logger?.Log(DataAccessBase.T, LogCategory.SqlBulk.WithLabel(Cache.UA()), "The current row with key = '" + key + "' is a duplicate.", Array.Empty<object>());
						continue;
					}
				}
				try
				{
					foreach (KeyValuePair<string, List<ColumnInfo>> statement in statements)
					{
						if (statement.Key == null) continue;
						QueryParameterCollection parameters = new QueryParameterCollection();
						for (int i = 0; i < statement.Value.Count; i++)
						{
							parameters.Add(new QueryParameter("p" + i, Value(rows, source, statement.Value[i], options)));
						}
						int affected = Execute(statement.Key, parameters);
						result.Count += Math.Max(affected, 0);
						if (affected != 0) break;
					}
				}
				catch (Exception ex)
				{
					Logger?.Log(DataAccessBase.ame, LogCategory.SqlBulk.WithLabel(Cache.UA()), "Writing the row is failed. Error:" + StringUtil2.wZ(ex), Array.Empty<object>());
					if (!ContinueOnError) throw;
					result.Error = ex;
				}
			}
			return result;
		}

		// The row's value of a destination column, as the column's type (null when the source has no such column).
		protected static object Value(IResultSet rows, ColumnInfo[] source, ColumnInfo column, CastContext options)
		{
			int index = CacheHelper.M(source, column.GetColumnName(), options.d);
			return index == -1 ? null : rows.GetValue(index, column.GetDataType());
		}

		protected int Execute(string sql, QueryParameterCollection parameters)
		{
			IDataStatement statement = Cache.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
			IResultSet result = null;
			try { result = Cache.ExecuteQuery(statement, parameters, 0); return result == null ? -1 : result.GetRowsAffected(); }
			finally { result?.Close(); statement.Close(); }
		}

		protected static KeyValuePair<string, List<ColumnInfo>> Statement(string sql, List<ColumnInfo> parameters) => new KeyValuePair<string, List<ColumnInfo>>(sql, parameters);

		// An update by key, then an insert where no row was updated (087's merge by key of the staged rows).
		protected ReplicationResult Upsert(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options)
		{
			List<ColumnInfo> mapped = Mapped(columns, map), update = new List<ColumnInfo>(), insert = new List<ColumnInfo>();
			return WriteRows(rows, options, null, mapped, Statement(UpdateSql(table, mapped, update), update), Statement(InsertSql(table, mapped, insert), insert));
		}
	}

	// 087's TempTableBulkTransfer (action 1 and history mode): the rows merged into the table by key.
	internal sealed class RowInsertWriter : RowWriter
	{
		public RowInsertWriter(DataAccessBase cache, ILogger logger, int batchSize) : base(cache, logger, batchSize) { }
		public override ReplicationResult n(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options) => Upsert(rows, table, columns, map, options);
	}

	// 087's CdcBulkTransfer (action 6): the captured rows merged into the table by key.
	internal sealed class RowMergeWriter : RowWriter
	{
		public RowMergeWriter(DataAccessBase cache, ILogger logger, int batchSize) : base(cache, logger, batchSize) { }
		public override ReplicationResult n(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options) => Upsert(rows, table, columns, map, options);
	}

	// 087's UpsertBulkTransfer (action 2): each row updated by key, inserted when no row has the key.
	internal sealed class RowUpdateWriter : RowWriter
	{
		public RowUpdateWriter(DataAccessBase cache, ILogger logger, int batchSize) : base(cache, logger, batchSize) { }
		public override ReplicationResult n(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options) => Upsert(rows, table, columns, map, options);
	}

	// 087's BulkInsertStrategy (action 3): plain inserts; a row whose key repeats is kept for the duplicate update.
	internal sealed class RowInsertOnlyWriter : RowWriter
	{
		public RowInsertOnlyWriter(DataAccessBase cache, ILogger logger, int batchSize) : base(cache, logger, batchSize) { }
		public override ReplicationResult n(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options)
		{
			List<ColumnInfo> mapped = Mapped(columns, map), insert = new List<ColumnInfo>();
			return WriteRows(rows, options, mapped.FindAll(x => x.GetIsKey()), mapped, Statement(InsertSql(table, mapped, insert), insert));
		}
	}

	// 087's TempTableInsertStrategy (action 4): the table's rows replaced by the rows of the result.
	internal sealed class RowDeleteWriter : RowWriter
	{
		public RowDeleteWriter(DataAccessBase cache, ILogger logger, int batchSize) : base(cache, logger, batchSize) { }
		public override ReplicationResult n(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options)
		{
			CacheHelper.c(Cache, table);
			List<ColumnInfo> mapped = Mapped(columns, map), insert = new List<ColumnInfo>();
			return WriteRows(rows, options, null, mapped, Statement(InsertSql(table, mapped, insert), insert));
		}
	}

	// 087's DuplicateUpdateStrategy (action 5): each row updates the rows with its key.
	internal sealed class RowDuplicateUpdater : RowWriter
	{
		public RowDuplicateUpdater(DataAccessBase cache, ILogger logger, int batchSize) : base(cache, logger, batchSize) { }
		public override ReplicationResult n(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options)
		{
			List<ColumnInfo> mapped = Mapped(columns, map), update = new List<ColumnInfo>();
			return WriteRows(rows, options, null, mapped, Statement(UpdateSql(table, mapped, update), update));
		}
	}

	// 087's DeleteStrategy (the delete action, Y(4) outside history mode): the rows equal to a source row on every mapped column are deleted.
	internal sealed class RowTransferWriter : RowWriter
	{
		public RowTransferWriter(DataAccessBase cache, ILogger logger, int batchSize) : base(cache, logger, batchSize) { }
		public override ReplicationResult n(IResultSet rows, SqlTable table, ColumnInfo[] columns, int[] map, CastContext options)
		{
			List<ColumnInfo> mapped = Mapped(columns, map), delete = new List<ColumnInfo>();
			return WriteRows(rows, options, null, mapped, Statement(DeleteSql(table, mapped, delete), delete));
		}
	}
}
