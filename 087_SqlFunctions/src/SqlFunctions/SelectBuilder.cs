/*
 * Builds the cursor chain for a select when the visitor reaches the root JoinSource; child links
 * yield null. BuildSelect chains one join cursor per table registered at depth 0 of the query
 * context. It records which tables are inner tables and sets paging on the first cursor. BuildRoot
 * then opens that first cursor, which GetContext returns.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SelectBuilder : ResultDispatcher<IJoinCursor, IQuerySettings>
	{
		private IQueryContext queryContext;

		private IJoinCursor cursor;

		private IDataSession session;

		/// <summary>
		/// Fetch size passed to every first cursor.
		/// </summary>
		private static int DefaultFetchSize = 10;

		public override IJoinCursor GetContext()
		{
			return this.cursor;
		}

		internal SelectBuilder(IQuerySettings settings, IDataSession session, IQueryContext queryContext) : base(settings)
		{
			this.session = session;
			this.queryContext = queryContext;
		}

		private IJoinCursor BuildRoot(JoinSource<IQuerySettings> source)
		{
			IJoinCursor result;
			try
			{
				this.cursor = this.BuildSelect(source);
				this.cursor.Open(this.queryContext, 0, null);
				result = this.cursor;
			}
			catch (Exception)
			{
				throw;
			}
			return result;
		}

		protected override IJoinCursor ResolveChild(IChainLink<IQuerySettings> link, IQuerySettings settings)
		{
			return null;
		}

		protected override IJoinCursor ResolveRoot(JoinSource<IQuerySettings> source, IQuerySettings settings)
		{
			return this.BuildRoot(source);
		}

		private void ApplyPaging(IJoinCursor first, JoinSource<IQuerySettings> source)
		{
			// When HasOption8 holds for the option flags, the limit is forced to 1; otherwise the
			// statement's own limit is used.
			int limit = (FlagHelpers.HasOption8(this.queryContext.GetOptions().GetFlags()) ? 1 : this.GetLimitOf(source));
			int offset = this.GetOffsetOf(source);
			int fetchSize = SelectBuilder.DefaultFetchSize;
			int expansionCount = this.queryContext.GetOptions().GetExecSettings().GetPageSize();
			first.SetPaging(limit, offset, fetchSize, expansionCount);
		}

		protected override void Initialize(IQuerySettings settings)
		{
		}

		protected virtual int GetOffsetOf(JoinSource<IQuerySettings> source)
		{
			return ((SqlSelectStatement)source.GetStatement()).GetOffset();
		}

		protected virtual int GetLimitOf(JoinSource<IQuerySettings> source)
		{
			return ((SqlSelectStatement)source.GetStatement()).GetLimit();
		}

		private IJoinCursor CreateJoin(SqlStatement statement, SqlTable table, JoinType joinType)
		{
			return this.session.CreateJoin(statement, table, joinType);
		}

		protected virtual IJoinCursor BuildSelect(JoinSource<IQuerySettings> source)
		{
			// The table list must be non-empty. Each table's GetJoin supplies the type used to
			// join the following table.
			IList<SqlTable> tables = this.queryContext.GetTables(0);
			SqlTable current = tables[0];
			SqlJoin join = current.GetJoin();
			IJoinCursor first = this.CreateJoin(source.GetStatement(), current, JoinType.NONE);
			HashSet<SqlTable> innerTables = new HashSet<SqlTable>();
			bool leftJoined = false;
			bool fullJoined = false;
			IJoinCursor previous = first;
			for (int index = 1; index < tables.Count; index++)
			{
				// innerTables collects tables only while no left or full join has been seen, and
				// RIGHT or FULL clears it. Example: A joined RIGHT to B adds A, clears the set,
				// then adds B after the loop, giving {B}.
				if (!(leftJoined | fullJoined))
				{
					innerTables.Add(current);
				}
				JoinType joinType = join.GetJoinType();
				if (joinType == JoinType.RIGHT)
				{
					innerTables.Clear();
				}
				else if (joinType == JoinType.FULL)
				{
					fullJoined = true;
					innerTables.Clear();
				}
				else if ((int)joinType == 0)
				{
					// A join type with integer value 0 sets leftJoined, and no further tables are
					// added after that.
					leftJoined = true;
				}
				SqlTable next = tables[index];
				IJoinCursor nextCursor = this.CreateJoin(source.GetStatement(), next, joinType);
				previous.SetNext(nextCursor);
				previous = nextCursor;
				join = next.GetJoin();
				current = next;
			}
			if (!(leftJoined | fullJoined))
			{
				innerTables.Add(current);
			}
			// Stored in the options before paging is set and before BuildRoot opens the cursor.
			this.queryContext.GetOptions().SetInnerTables(innerTables);
			this.ApplyPaging(first, source);
			return first;
		}
	}
}
