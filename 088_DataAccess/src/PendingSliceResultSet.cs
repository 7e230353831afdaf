/*
 * Runs a query as successive batches of h-sliced statements and exposes them as one forward-only
 * result set. The constructor tries batches until one yields metadata. Next drains the current
 * SlicedResultSet, then, for aggregate statements only, asks the handler for the next batch,
 * starts it and registers the page watcher on it. Metadata comes from the first successful batch
 * only.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class PendingSliceResultSet : IResultSet
	{

		private IResultSet resultSet;

		private JoinExecutionContext statementHandler;

		private bool distinct;

		private SqlTable table;

		private IDataAccess access;

		private QueryContext context;

		private int capability;

		private bool sliced;

		private ColumnInfo[] metadata;

		private INextPageWatcher pageWatcher;

		public PendingSliceResultSet(JoinExecutionContext statementHandler, SqlParser[] queries, SqlTable table, bool distinct, IDataAccess access, QueryContext conn, int capability, bool sliced)
		{
			this.statementHandler = statementHandler;
			this.distinct = distinct;
			this.table = table;
			this.access = access;
			this.context = conn;
			this.capability = capability;
			this.sliced = sliced;
			// A batch that yields no metadata is dropped and the next pending batch is tried; if
			// the queries run out, resultSet and metadata stay null.
			for (; queries != null && !this.ExecuteSlices(queries, true); queries = this.NextPendingQueries())
			{
			}
			metadata = resultSet == null ? null : resultSet.GetMetadata();
		}

		private bool ExecuteSlices(SqlParser[] queries, bool clear)
		{
			SqlParser[] statements = queries;
			CompositeQueryStatement selects = new UnionQueryStatement();

			if (DataAccessBase3.K)
			{
				DataAccessBase3.f("*** Executing h-sliced queries! Composing united result set with ");
			}
			for (int i = 0; i < statements.Length; i++)
			{
				SqlParser stat = statements[i];
				if (DataAccessBase3.K)
				{
					Console.Out.WriteLine("\t\tslice (" + i + ") >>> " + stat.GetStatement());
				}
				selects.AddSubQuery(stat.GetSelect());
			}
			SlicedResultSet slices = new SlicedResultSet(selects.GetSubQueries(), access, context, capability, statementHandler, sliced, clear);
			// With clear set, the first slice loads metadata while the SlicedResultSet is built,
			// so null metadata means no query of the batch produced a result; with clear unset the
			// result set is always kept.
			resultSet = clear && slices.GetMetadata() == null ? null : slices;
			return resultSet != null;
		}

		private SqlParser[] NextPendingQueries()
		{
			// Only aggregate statements have further batches; any other statement ends after its
			// first one.
			if (!statementHandler.Ne().IsAggregate())
			{
				return null;
			}

			if (DataAccessBase3.K)
			{
				DataAccessBase3.f("*** Pending slices ***");
			}
			SqlParser[] queries = statementHandler.r(distinct, true, table).NI();
			if (queries == null || queries.Length == 0)
			{
				return null;
			}
			return queries;
		}

		// IResultSet interface support:

		public bool Previous()
		{
			return false;
		}

		public bool Next()
		{
			if (resultSet != null)
			{
				if (resultSet.Next())
				{
					return true;
				}
				resultSet.Close();
				resultSet = null;
				SqlParser[] queries = this.NextPendingQueries();
				// A later batch is built without metadata preloading, so nothing runs until
				// Absolute(-1) starts it; the watcher is registered again because it went to the
				// closed batch.
				if (queries != null && this.ExecuteSlices(queries, false) && resultSet != null)
				{
					resultSet.Absolute(-1);
					resultSet.AddNextPageWatcher(pageWatcher);
				}
			}
			// The recursion skips batches that yield no rows; the first batch is read only once
			// the caller's Absolute(-1) has started it.
			return resultSet != null && Next();
		}

		public bool Absolute(int index)
		{
			return resultSet != null && resultSet.Absolute(index);
		}

		public void Close()
		{
			if (resultSet != null)
			{
				resultSet.Close();
				resultSet = null;
			}
		}

		public ColumnInfo[] GetMetadata()
		{
			return metadata;
		}

		public object GetValue(int index)
		{
			return resultSet == null ? null : resultSet.GetValue(index);
		}

		public object GetValue(int index, int scale)
		{
			return resultSet == null ? null : resultSet.GetValue(index, scale);
		}

		public int GetColumnCount()
		{
			return metadata == null ? 0 : metadata.Length;
		}

		public int GetRowsAffected()
		{
			return resultSet == null ? 0 : resultSet.GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			pageWatcher = watcher;
			if (resultSet != null)
			{
				resultSet.AddNextPageWatcher(watcher);
			}
		}
	}
}
