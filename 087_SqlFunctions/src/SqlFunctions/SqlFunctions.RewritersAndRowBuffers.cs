/*
 * Turns single-table SELECT statements into nested queries and supports their execution. The
 * rewriters wrap the original statement as a derived table and move ORDER BY, LIMIT or OFFSET to
 * the outer level, returning null whenever they decline. QueryContext carries the statement,
 * parameters, row limit and connection options that ResultSetReader2 hands to the planner and
 * select builder, which produce a paged cursor. KeyedRowBuffer holds inner-side rows either as a
 * plain list or as a hash index keyed on join-key values, and can render those keys as an IN
 * filter using ColumnFunctionEvaluator. The subquery classes run a subquery and turn its distinct
 * values into IN-list SQL or literal value rows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions
{
	/// <summary>
	/// Splits a query into an inner query that keeps filtering and grouping and an outer query that
	/// reads it as a derived table and applies the ordering; it reports itself as disabled.
	/// </summary>
	internal class SubqueryOrderRewriter:HavingRewriter
	{
		public SubqueryOrderRewriter(QueryPlan engine):base(engine)
		{
		}
		public override bool IsEnabled()
		{
			return false;
		}
		/// <summary>
		/// Returns an empty collection for a null or empty ORDER BY, and null when the columns used
		/// by the order expressions cannot all be mapped by BuildAliasMap, which callers treat as a
		/// failed rewrite. Each new spec keeps the original direction and null-ordering flags and
		/// only swaps the expression's columns through the map, so the output order matches the
		/// input order.
		/// </summary>
		public static SqlCollection<SqlOrderSpec> RebindOrderBy(QueryPlan engine, SqlCollection<SqlOrderSpec> ordspecs, SqlTable tbl, SqlCollection<SqlColumn> incols, SqlCollection<SqlColumn> outcols, TypedHashtable<string, string> excols, SqlCollection<SqlColumn> fmcols)
		{
			SqlCollection<SqlOrderSpec> outSpecs = new SqlCollection<SqlOrderSpec>();
			if(ordspecs == null || ordspecs.Size() == 0)
				return outSpecs;
			// Operations the engine cannot perform at the ORDER BY rank steer which columns
			// CollectSimpleColumns gathers.
			ItemList<object> ranks = engine.GetUnsupportedAt(OperationRank.OrderBy);
			SqlCollection<SqlColumn> segment = new SqlCollection<SqlColumn>();
			foreach(SqlOrderSpec os in ordspecs)
				RewriterBase.CollectSimpleColumns(os.GetExpr(), ranks, segment, engine, true);
			TypedHashtable<SqlColumn, SqlColumn> map = RewriterBase.BuildAliasMap(engine, segment, tbl, incols, outcols, excols, fmcols);
			if(map == null)
				return null;
			foreach(SqlOrderSpec os in ordspecs)
			{
				SqlOrderSpec no = new SqlOrderSpec(RewriterBase.SubstituteColumns(os.GetExpr(), map), os.GetOrder(), os.IsNullsFirst(), os.HasNulls());
				outSpecs.Add(no);
			}
			// The caller's list is emptied after rebinding, so with the query built in BuildQuery
			// the ordering ends up only on the outer statement.
			ordspecs.Clear();
			return outSpecs;
		}
		protected override SqlQueryStatement BuildQuery(QueryPlan engine)
		{
			// Only a plain SELECT over exactly one table without a join is rewritten; every other
			// shape returns null.
			SqlStatement st = engine.GetStatement2();
			if(!(st is SqlSelectStatement))
				return null;
			SqlCollection<SqlTable> tables = ((SqlSelectStatement)st).GetTables();
			SqlTable tbl = tables.Size()>0 ? tables.Get(0) : null;
			if(tables.Size()>1 || tbl == null || tbl.HasJoin())
				return null;
			// Two snapshots of the same statement: qst becomes the inner query, without LIMIT and
			// OFFSET, and nst the outer one, without WHERE, HAVING and GROUP BY, which now apply
			// inside.
			SelectSnapshot nst = new SelectSnapshot((SqlSelectStatement)st);
			SelectSnapshot qst = new SelectSnapshot((SqlSelectStatement)st);
			qst.SetLimitExpr(null);
			qst.SetOffsetExpr(null);
			nst.SetCriteria(null);
			nst.SetHavingClause(null);
			nst.SetGroupByClause(new SqlCollection<SqlExpression>(), qst.GetEachGroupBy());
			string tbn = st.GetTableName();
			string tal = st.GetTable().GetAlias();
			// The derived table reuses the original table name and alias, so column references
			// that name that alias still resolve against the inner query.
			SqlTable nt = new SqlTable(qst, tbn, tal);
			nst.SetTable(nt);
			// incols is read before qst's select list is replaced with the empty fmcols;
			// ProcessSelectList then fills outcols for the outer list and fmcols for the inner
			// list.
			SqlCollection<SqlColumn> incols = ((SqlSelectStatement)qst).GetColumns();
			SqlCollection<SqlColumn> outcols = new SqlCollection<SqlColumn>();
			nst.SetColumns(outcols);
			SqlCollection<SqlColumn> fmcols = new SqlCollection<SqlColumn>();
			qst.SetColumns(fmcols);
			if(!RewriterBase.ProcessSelectList(engine, incols, nt, outcols, fmcols, null, nst.GetColumns()))
				return null;
			SqlCollection<SqlOrderSpec> specs = RebindOrderBy(engine, qst.GetOrderBy(), nt, outcols, fmcols, null, nst.GetColumns());
			if(specs == null)
				return null;
			nst.SetOrderBy(specs);
			return nst;
		}
	}
	/// <summary>
	/// Keeps the original statement as an inner query and applies its LIMIT, and OFFSET when the
	/// engine cannot run it inside, in an outer SELECT of all columns; it reports itself as
	/// disabled.
	/// </summary>
	internal class LimitWrapRewriter:SubqueryOrderRewriter
	{
		public LimitWrapRewriter(QueryPlan engine):base(engine)
		{
		}
		public override bool IsEnabled()
		{
			return false;
		}
		protected override SqlQueryStatement BuildQuery(QueryPlan engine)
		{
			if(!(engine.GetStatement2() is SqlSelectStatement))
				return null;
			// Works on a clone, so the plan's own statement is not changed.
			SqlSelectStatement org = (SqlSelectStatement) engine.GetStatement2().Clone();
			//rip and squirrel away LIMIT/OFFSET expressions
			SqlExpression offx = org.GetOffsetExpr();
			SqlExpression limx = org.GetLimitExpr();
			// The offset stays inside only when the engine reports nothing unsupported at the
			// OFFSET rank; otherwise it moves out with the limit.
			bool keepOffset = offx != null && engine.GetUnsupportedAt(OperationRank.Offset) == null;
			org.SetLimitExpr(null);
			if(!keepOffset)
				org.SetOffsetExpr(null);
			// NextUniqueName supplies the alias for the derived table, which the wildcard column
			// below also refers to.
			string mq = QueryStatementBuilder.NextUniqueName("mq1234567890");
			SqlTable orgTbl = new SqlTable(org, mq);
			SqlColumn col = new SqlWildcardColumn((SqlTable)orgTbl.Clone());
			SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
			cols.Add(col);
			SqlSelectStatement qst = new SqlSelectStatement(org.GetDialectProcessor());
			qst.SetColumns(cols);
			qst.SetTable(orgTbl);
			qst.SetLimitExpr(limx);
			// The outer query always gets the limit and gets the offset only when it was removed
			// from the inner query, so the offset is applied once either way.
			if(!keepOffset)
				qst.SetOffsetExpr(offx);
			return qst;
		}
	}
	/// <summary>
	/// Builds the wrapped query of LimitWrapRewriter and, when the outer limit is a literal and the
	/// engine supports LIMIT, also caps the inner query so it returns no more rows than the outer
	/// offset and limit need.
	/// </summary>
	internal sealed class OffsetLimitMergeRewriter:LimitWrapRewriter
	{
		public OffsetLimitMergeRewriter(QueryPlan engine):base(engine)
		{
		}
		protected override SqlQueryStatement BuildQuery(QueryPlan engine)
		{
			SqlSelectStatement source = (SqlSelectStatement)base.BuildQuery(engine);
			if(source == null)
				return null;
			if((source.GetLimitExpr() is SqlValueExpression) && engine.GetUnsupportedAt(OperationRank.Limit) == null)
			{
				int offset = source.GetOffset();
				int limit = source.GetLimit();
				// A limit of -1 or less is left alone, and so is a zero offset, where the inner
				// limit would equal the outer one.
				if(limit > -1 && offset > 0)
				{
					// Example: LIMIT 10 with OFFSET 5 outside gives the inner query LIMIT 15,
					// enough rows for the outer query to skip 5 and keep 10.
					limit += offset;
					SqlValueExpression nl = new SqlValueExpression(new SqlValue(11, limit, (SourceDataTimeFormats)null));
					((SqlSelectStatement)source.GetTable().GetQuery()).SetLimitExpr(nl);
				}
			}
			return source;
		}
	}
	/// <summary>
	/// Declines every rewrite: BuildQuery always returns null, and FallbackRewriter and
	/// SafeFallbackRewriter inherit that.
	/// </summary>
	internal class DisabledRewriter:LimitWrapRewriter
	{
		public DisabledRewriter(QueryPlan engine):base(engine)
		{
		}
		protected override SqlQueryStatement BuildQuery(QueryPlan engine)
		{
			return null;
		}
	}
	internal class FallbackRewriter:DisabledRewriter
	{
		public FallbackRewriter(QueryPlan engine):base(engine)
		{
		}
	}
	internal class SafeFallbackRewriter:FallbackRewriter
	{
		public SafeFallbackRewriter(QueryPlan engine):base(engine)
		{
		}
	}
	/// <summary>
	/// Also declines every rewrite, by overriding BuildQuery again to return null.
	/// </summary>
	internal sealed class NeverRewriter:SafeFallbackRewriter
	{
		public NeverRewriter(QueryPlan engine):base(engine)
		{
		}
		protected override SqlQueryStatement BuildQuery(QueryPlan engine)
		{
			return null;
		}
	}
	internal partial class QueryContext:IQuerySettings
	{
		/// <summary>
		/// Sends the message to the logger with fixed category and source tags; logger must not be
		/// null.
		/// </summary>
		public static void WriteLog(int severity, string message, ILogger logger)
		{
			logger.Log(severity, "EM", message, "SQL ", "Messag");
		}
		public static void LogMessage(string message, ILogger logger)
		{
			WriteLog(6, message, logger);
		}
		/// <summary>
		/// options and table are only set when the statement implements IStatementContext and stay
		/// null otherwise. The column-key comparer and term comparer both receive this context, so
		/// they must be created after the plan and parameters are stored.
		/// </summary>
		public QueryContext(IDataStatement stmnt, QueryParameterCollection parameters, int rowLimit, QueryPlan engine)
		{
			this.statement = stmnt;
			this.plan = engine;
			this.parameters = parameters;
			this.rowLimit = rowLimit;
			if(stmnt is IStatementContext)
			{
				this.options = ((IStatementContext)stmnt).GetConditionProcessor();
				this.table = ((IStatementContext)stmnt).GetTargetTable();
			}
			this.executor = new ColumnReference.ColumnKeyComparer(this);
			this.filterBuilder = new CriteriaTerm.TermComparer(this);
			// add cached property (server properties)
			this.connection = (IDataContext)(object)stmnt.GetConnection();
			this.useMirorelTime = connection.GetBoolOptionFor(DbOptions.UseMIRORELTime, false);
			this.caseSensitive = connection.GetBoolOption("QueryEngineCaseSensitive", false);
		}
		public IDataContext GetConnection()
		{
			return this.connection;
		}
		/// <summary>
		/// false selects the connection's naming rules and true its case rules; ResultSetReader2
		/// asks for true when formatting result values, the buffers and subquery lists ask for
		/// false when writing literals.
		/// </summary>
		public ConnectionTypeConverter GetFormatter(bool bMasterGateway)
		{
			if(!bMasterGateway)
				return this.connection.GetNamingRules();
			else
				return this.connection.GetCaseRules();
		}
		public bool IsMirorelTimeEnabled()
		{
			return this.useMirorelTime;
		}
		public ExecutionCache GetExecutor()
		{
			return this.executor;
		}
		public RowFilterBuilder GetFilterBuilder()
		{
			return this.filterBuilder;
		}
		/// <summary>
		/// The underlying option defaults to false, so queries are case-insensitive unless
		/// QueryEngineCaseSensitive is enabled.
		/// </summary>
		public bool IsCaseInsensitive()
		{
			return !caseSensitive;
		}
		public QueryPlan GetContext()
		{
			return this.plan;
		}
		public QueryParameterCollection GetParameters()
		{
			return this.parameters;
		}
		/// <summary>
		/// A zero limit or one flagged by HasOption2 is returned unchanged. With the HasOption8
		/// flag the limit only applies to a simple projection: any criteria, join, DISTINCT, GROUP
		/// BY, ORDER BY or aggregate formula column in the select list makes this return 0 instead.
		/// </summary>
		public int GetEffectiveLimit()
		{
			if(this.rowLimit == 0 || FlagHelpers.HasOption2(rowLimit))
				return rowLimit;
			if(FlagHelpers.HasOption8(rowLimit))
			{
				SqlQueryStatement query = statement.GetQuery().GetQuery().GetSelect();
				if(query.GetCriteria() != null || query.IsJoinQuery() || query.IsDistinct() ||
					query.GetGroupBy().Size() > 0 || query.GetOrderBy().Size() > 0)
				return 0;
				foreach(SqlColumn column in query.GetColumns())
				{
					if(column is SqlFormulaColumn && SelectPlanner.IsAggregateName(column.GetColumnName()))
						return 0;
				}
			}
			return rowLimit;
		}
		public ConditionProcessor GetOptions()
		{
			return this.options;
		}
		public SqlTable GetTable()
		{
			return this.table;
		}
		public ColumnMetaCache GetConfig()
		{
			return plan.GetMetadata();
		}
		public ExecSettings GetProvider()
		{
			return plan.GetSettings();
		}
		public HashSet<SqlTable> GetVisitedTables()
		{
			return this.visitedTables;
		}
		public void SetVisitedTables(HashSet<SqlTable> hashSet)
		{
			this.visitedTables = hashSet;
		}
		public IDataStatement GetStatement()
		{
			return this.statement;
		}
		// query parameters
		public QueryParameter FindParameter(string name)
		{
			QueryParameterCollection parameters = this.GetParameters();
			if (parameters == null || 0 == parameters.Count)
			{
				// With no parameters bound, the HasOption2 row-limit flag allows a placeholder
				// parameter with value "0" instead of an error.
				if (!FlagHelpers.HasOption2(this.rowLimit))
					throw new Exception("Parameters not assigned");
				return new QueryParameter(name, 16, "0");
			}

			if (name[0] == '@' || (name[0] == '?' && name.Length > 1))
				name = StringHelper.Substring(name, 1);
			foreach (QueryParameter param in parameters)
			{
				string pname = param.GetName();
				if (pname[0] == '@' || (pname[0] == '?' && pname.Length > 1))
					pname = StringHelper.Substring(pname, 1);
				if (StringUtil.NamesEqual(name, pname))
					return param;
			}
			// A name that matches nothing is an error, not a null result.
			throw new Exception("Parameter '" + name + "' not found");
		}

		// base data
		private IDataStatement statement;
		private QueryParameterCollection parameters;
		private QueryPlan plan;
		private int rowLimit;
		private HashSet<SqlTable> visitedTables;
		private ConditionProcessor options;
		private SqlTable table;
		bool useMirorelTime;
		// internal objects
		ExecutionCache executor;
		RowFilterBuilder filterBuilder;
		// cached properties
		private IDataContext connection;
		private bool caseSensitive;
	}
	/// <summary>
	/// Buffers rows for a join step. When the join plan has key groups, rows go into a BucketIndex
	/// keyed on join-key values and are read back per key; otherwise they are kept in this list and
	/// read back in order. TryAdd fills the buffer up to the batch size, Release picks the rows to
	/// replay, and Next returns them one by one.
	/// </summary>
	internal class KeyedRowBuffer:ItemList<IRow>
	{
		private int position;

		IBufferCursor cursor;

		int batchSize = 1;

		/// <summary>
		/// Without a join plan or with zero groups no index is built, and the buffer works as a
		/// plain list.
		/// </summary>
		public KeyedRowBuffer(JoinPlan sets, ColumnInfo[] outcis, ColumnInfo[] incis)
		{
			if(sets != null && sets.GetGroupCount() > 0)
				cursor = new BucketIndex(sets, outcis, incis);

		}
		/// <summary>
		/// Returns null in list mode; in index mode the IN filter is built from the buffered keys,
		/// with cpo as the row cap and bif as an optional function name for
		/// ColumnFunctionEvaluator.
		/// </summary>
		public string BuildFilter(int cpo, string bif, IDataConnection cxn)
		{
			if(cursor == null)
				return null;
			return ((BucketIndex)cursor).BuildInClause(new ColumnFunctionEvaluator(cpo, bif, cxn));
		}
		/// <summary>
		/// In index mode this selects the bucket whose key matches val's key values and rewinds it,
		/// so Next replays only matching rows; in list mode it rewinds to the first buffered row.
		/// </summary>
		public void Release(IRow val)
		{
			if(cursor != null)
				cursor.Detach(val);
			position = 0;
		}
		/// <summary>
		/// Returns null when the current bucket or the list is exhausted; in index mode it also
		/// returns null if no bucket matched in Release.
		/// </summary>
		public IRow Next()
		{
			if (cursor != null)
				return cursor.Current();
			return (position + 1 > Size()) ? null : Get(position++);
		}
		// returns true if can push tuple, else false
		public bool TryAdd(IRow val)
		{
			if (val == null)
				return false;
			if (cursor != null)
			{
				cursor.Attach(val);
				return cursor.Count() < batchSize;
			}
			else
			{
				this.Add(val);
				return Size() < batchSize;
			}
		}
		/// <summary>
		/// Zero and negative sizes are ignored, keeping the previous size, which starts at 1.
		/// </summary>
		public void SetBatchSize(int i)
		{
			if (0 < i)
				batchSize = i;
		}
		public int GetMatchCount()
		{
			if (cursor == null)
				return Size();
			else
				return cursor.Count();
		}
		/// <summary>
		/// Empties the index buckets and the table as well as the list, so both modes start fresh.
		/// </summary>
		public override void Clear()
		{
			if (cursor != null)
				cursor.Reset();
			base.Clear();
		}

		/// <summary>
		/// One key's entry in the index: its own items are the key values, and rows holds every
		/// buffered row that produced that key.
		/// </summary>
		class RowBucket:TypeList, KeyBucket, IRow, System.Collections.Generic.IList<IComparableValue>, System.Collections.Generic.ICollection<IComparableValue>, System.Collections.Generic.IEnumerable<IComparableValue>, System.Collections.IEnumerable
		{
			int cursor;
			ItemList<IRow> rows = new ItemList<IRow>();
			public RowBucket(int iLeafCount)
				: base(iLeafCount)
			{
			}
			public void ResetCursor()
			{
				// -1 makes the next NextRow call return the first row, because NextRow increments
				// before it reads.
				cursor = -1;
			}
			public IRow NextRow()
			{
				cursor++;
				if (cursor < rows.Size())
					return rows.Get(cursor);
				return null;
			}
			public void AddRow(IRow val)
			{
				rows.Add(val);
			}
			public void AddValue(IComparableValue tag)
			{
				this.AddItem(tag);
			}
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}

		/// <summary>
		/// Maps the hash code of a row's key values to the bucket holding the rows with that key.
		/// Output-side rows are stored with Attach and input-side rows look up their bucket with
		/// Detach. Key values are converted to the input column types so that both sides hash the
		/// same kinds of values.
		/// </summary>
		class BucketIndex:TypedHashtable<int, KeyBucket>, IBufferCursor
		{
			ItemList<ColumnReference> columns;
			JoinPlan plan;
			KeyBucket currentBucket;
			int rowCount;
			int[] outTypes;
			int[] outFormats;
			int[] inTypes;
			int[] inFormats;
			public BucketIndex(JoinPlan sets, ColumnInfo[] outcis, ColumnInfo[] incis)
			{
				ItemList<ColumnReference> keys = new ItemList<ColumnReference>();
				// Key column order is fixed here and defines the position of every key value in
				// all later keys.
				foreach (ColumnReference key in sets.Keys)
					keys.Add(key);
				this.columns = keys;
				this.plan = sets;
				this.Initialize(outcis, incis);
			}
			/// <summary>
			/// Builds one key from a row of default values for each side to learn the type code and
			/// format of every key position. The conversion arrays are still null while these probe
			/// keys are built, so their values keep their original types. Both sides must yield the
			/// same number of key values.
			/// </summary>
			void Initialize(ColumnInfo[] outcis, ColumnInfo[] incis)
			{
				IRow Pi = this.CreateDefaultRow(incis);
				IRow n = this.CreateDefaultRow(outcis);
				KeyBucket isx = this.BuildInputKey(Pi);
				KeyBucket jsx = this.BuildOutputKey(n);
				Assertions.Assert(isx.Count == jsx.Count);
				int nx = isx.Count;
				this.outTypes = new int[nx];
				outFormats = new int[nx];
				inTypes = new int[nx];
				inFormats = new int[nx];
				for (int num = 0; num < nx; num++)
				{
					IComparableValue a = isx.Get(num);
					inTypes[num] = a.GetTypeCode();
					inFormats[num] = a.GetFormat();
					IComparableValue b = jsx.Get(num);
					this.outTypes[num] = b.GetTypeCode();
					outFormats[num] = b.GetFormat();
				}
			}
			IRow CreateDefaultRow(ColumnInfo[] cis)
			{
				IRow result = new TypeList(0);
				foreach (ColumnInfo ci in cis)
				{
					IComparableValue pow = DataValue.GetDefaultValue(ci.GetDataType(), plan.GetSettings());
					result.AddItem(pow);
				}
				return result;
			}
			/// <summary>
			/// Walks every key column, then each AND group that the plan lists for it, then each
			/// term in the group, and resolves the term's bound value against inSet. Each term must
			/// be a constant or refer to a source column. Once Initialize has set the arrays, each
			/// value is converted to the input type and format of its position.
			/// </summary>
			KeyBucket BuildInputKey(IRow inSet)
			{
				RowBucket result = new RowBucket(0);
				int num = 0;
				using (ItemEnumerator2<ColumnReference> keys = this.columns.GetItemEnumerator())
				{
					while (keys.MoveNext())
					{
						ColumnReference current = keys.Current;
						using (ItemEnumerator2<AndGroup> groups = this.plan.GetGroups(current).GetItemEnumerator())
						{
							while (groups.MoveNext())
							{
								AndGroup current2 = groups.Current;
								using (ItemEnumerator2<CriteriaTerm> terms = current2.GetItemEnumerator())
								{
									while (terms.MoveNext())
									{
										CriteriaTerm current3 = terms.Current;
										ColumnNode hgr = current3.GetColumn().GetNode();
										Assertions.Check(hgr != null && (((ICondition)hgr).IsConstant() || hgr.GetSourceIndex() >= 0), "Incorrect boundaries");
										IComparableValue tag = ((ICondition)hgr).ResolveValue(inSet);
										if (this.outTypes != null)
										{
											tag = DataValue.ConvertTo(tag, this.inTypes[num], this.inFormats[num], this.plan.GetSettings());
											num++;
										}
										result.AddValue(tag);
									}
								}
							}
						}
					}
				}
				return result;
			}
			/// <summary>
			/// Resolves one value per key column straight from outSet, and after Initialize
			/// converts it to the input type and format of the same position, matching the
			/// conversion in BuildInputKey.
			/// </summary>
			KeyBucket BuildOutputKey(IRow outSet)
			{
				RowBucket result = new RowBucket(0);
				int num = 0;
				using (ItemEnumerator2<ColumnReference> keys = this.columns.GetItemEnumerator())
				{
					while (keys.MoveNext())
					{
						ColumnReference current = keys.Current;
						ColumnNode hgr = current.GetNode();
						Assertions.Check(hgr != null && hgr.GetSourceIndex() >= 0, "Incorrect keys");
						IComparableValue tag = ((ICondition)current.GetNode()).ResolveValue(outSet);
						if (this.inTypes != null)
						{
							tag = DataValue.ConvertTo(tag, this.inTypes[num], this.inFormats[num], this.plan.GetSettings());
							num++;
						}
						result.AddValue(tag);
					}
				}
				return result;
			}

			/// <summary>
			/// Rows whose keys hash the same share one bucket; rowCount counts rows, not buckets.
			/// </summary>
			public void Attach(IRow val)
			{
				KeyBucket key = this.BuildOutputKey(val);
				int hashCode = key.GetHashCode();
				if (!base.ContainsKey(hashCode))
					this.Put(hashCode, key);
				else
					key = this.Get(hashCode);
				key.AddRow(val);
				this.rowCount++;
			}
			/// <summary>
			/// Does nothing on an empty table, leaving any earlier bucket selected; otherwise it
			/// selects the bucket for val's key, or none, and rewinds it.
			/// </summary>
			public void Detach(IRow val)
			{
				if (this.Count() == 0)
					return;
				int hashCode = BuildInputKey(val).GetHashCode();
				currentBucket = (base.ContainsKey(hashCode)) ? this.Get(hashCode) : null;
				if (currentBucket != null)
					currentBucket.ResetCursor();
			}
			public IRow Current()
			{
				return (currentBucket == null) ? null : currentBucket.NextRow();
			}
			public void Reset()
			{
				foreach (KeyBucket current in base.Values)
					current.Clear();
				base.Clear();
				rowCount = 0;
			}
			public int Count()
			{
				return rowCount;
			}
			/// <summary>
			/// Renders the buffered keys as "(columns) IN ((values), ...)" for pushing to the
			/// source. Returns null when the evaluator's limit is non-negative and the table holds
			/// more entries than that limit.
			/// </summary>
			public string BuildInClause(ColumnFunctionEvaluator predx)
			{
				int Pi = predx.GetMaxRows();
				if (Pi >= 0 && GetCount() > Pi)
					return null;
				ItemList<SqlExpression> outerList = new ItemList<SqlExpression>();
				// array records, per key position, the input type of positions backed by a column
				// term and -1 for positions whose terms are all constants, which stay out of the
				// IN list.
				int[] array = new int[this.columns.Size()];
				for (int k = 0; k < array.Length; k++)
					array[k] = -1;
				int num = 0;
				using (ItemEnumerator2<ColumnReference> keys = this.columns.GetItemEnumerator())
				{
					while (keys.MoveNext())
					{
						ColumnReference current = keys.Current;
						using (ItemEnumerator2<AndGroup> groups = this.plan.GetGroups(current).GetItemEnumerator())
						{
							while (groups.MoveNext())
							{
								AndGroup current2 = groups.Current;
								using (ItemEnumerator2<CriteriaTerm> terms = current2.GetItemEnumerator())
								{
									while (terms.MoveNext())
									{
										CriteriaTerm current3 = terms.Current;
										ColumnNode hgr = current3.GetColumn().GetNode();
										Assertions.Check(hgr != null && (((ICondition)hgr).IsConstant() || hgr.GetSourceIndex() >= 0), "Incorrect boundaries");
										if (!((ICondition)hgr).IsConstant())
										{
											outerList.Add(hgr.GetOriginalExpression());
											array[num] = this.inTypes[num];
										}
									}
								}
							}
						}
						// num moves per key column, not per term, so array is indexed by key
						// position.
						num = num + 1;
					}
				}
				SqlExpression[] outerExprs = outerList.ToArray(typeof(SqlExpression));
				ItemList<ItemList<SqlExpression>> rowLists = new ItemList<ItemList<SqlExpression>>();
				// Builds one value row per bucket from the non-constant positions, writing each
				// value as a string literal through the connection formatter.
				foreach (KeyBucket current4 in this.Values)
				{
					ItemList<SqlExpression> rowList = new ItemList<SqlExpression>();
					for (int num2 = 0; num2 < current4.Size(); num2++)
					{
						if (array[num2] >= 0)
						{
							IComparableValue pow = current4.Get(num2);
							if (this.inTypes != null)
								pow = DataValue.ConvertTo(pow, this.inTypes[num2], this.inFormats[num2], this.plan.GetSettings());
							string text = this.plan.GetSettings().GetFormatter(false).FormatObject(pow.GetValue());
							SqlExpression sqlExpression = new SqlValueExpression(new SqlValue(SqlValueType.STRING, text));
							// For string-typed positions the evaluator's function, when set, also
							// transforms the literal, such as upper-casing it.
							SqlExpression item = (predx.HasFunction() && array[num2] == DataValue.DataType.String.GetCode())
								? predx.TransformValue(sqlExpression)
								: sqlExpression;
							rowList.Add(item);
						}
					}
					rowLists.Add(rowList);
				}

				SqlExpressionList[] array3 = new SqlExpressionList[rowLists.Size()];
				for (int num3 = 0; num3 < rowLists.Size(); num3++)
				{
					SqlExpression[] exprs = rowLists.Get(num3).ToArray(typeof(SqlExpression));
					array3[num3] = new SqlExpressionList(exprs);
				}

				// When a function is set, each outer column is also wrapped in a call to it, so
				// both sides of the IN are transformed the same way.
				if (predx.HasFunction())
				{
					SqlCollection<SqlExpression> list = new SqlCollection<SqlExpression>();
					for (int i = 0; i < outerExprs.Length; i++)
					{
						list.Clear();
						list.Add(outerExprs[i]);
						SqlFormulaColumn func = new SqlFormulaColumn(predx.GetFunctionName(), list);
						outerExprs[i] = func;
					}
				}

				SqlCriteria sqlCriteria = new SqlCriteria(new SqlExpressionList(outerExprs), ComparisonType.IN, new SqlExpressionList(array3));
				return "(" + SqlBuilder.CreateBuilder().BuildCriteria(sqlCriteria) + ")";
			}
		}
	}
	/// <summary>
	/// Carries the row cap for IN filters and an optional function applied to string key values on
	/// both sides of the filter.
	/// </summary>
	internal sealed class ColumnFunctionEvaluator
	{
		int maxRows;
		IFunction function;
		FunctionEvaluationContext context;
		TextBuilder builder;
		object[] args = new object[1];
		public ColumnFunctionEvaluator(int cpo, string bp, IDataConnection cxn)
		{
			// A blank function name means no function; HasFunction then returns false and
			// GetFunctionName returns an empty string.
			function = ( StringUtil.IsBlank(bp) ? null : this.CreateFunction(cxn, bp));
			maxRows = cpo;
			if (function != null)
			{
				context = new FormulaColumn.DelegatingFunctionContext(((IDataContext)cxn).GetFormulaContext());
				args = new object[1];
				builder = new TextBuilder();
			}
		}
		/// <summary>
		/// The function is resolved by building a one-argument formula call with a string literal
		/// argument and asking it for its function in the connection's formula context.
		/// </summary>
		private IFunction CreateFunction(IDataConnection cxn, string bp)
		{
			SqlCollection<SqlExpression> list = new SqlCollection<SqlExpression>();
			list.Add(new SqlValueExpression(SqlValueType.STRING, "any"));
			SqlFormulaColumn func = new SqlFormulaColumn(bp, list);
			IFormula formula = FormulaBuilder2.Instance.Build(func);
			FormulaEvaluationContext ctx = ((IDataContext)cxn).GetFormulaContext();
			return formula.GetFunction(ctx);

		}

		public int GetMaxRows()
		{
			return maxRows;
		}
		/// <summary>
		/// UPPER and LOWER marked as server-side are applied here to the literal; any other
		/// server-side function is emitted as a call around the expression. Client-side functions
		/// are evaluated with the literal as their only argument. A result that is not a string
		/// leaves the expression unchanged.
		/// </summary>
		public SqlExpression TransformValue(SqlExpression expr)
		{
			string arg = expr.Evaluate().GetValueAsString("");
			object val;
			if (function.IsServerSideFunction())
			{
				if (StringUtil.NamesEqual(function.GetName(), "UPPER"))
					val = (arg == null) ? null : arg.ToUpper();
				else if (StringUtil.NamesEqual(function.GetName(), "LOWER"))
					val = (arg == null) ? null : arg.ToLower();
				else
				{
					SqlCollection<SqlExpression> list = new SqlCollection<SqlExpression>();
					list.Add(expr);
					return new SqlFormulaColumn(function.GetName(), list);
				}
			}
			else
			{
				args[0] = arg;
				val = function.Evaluate(context, args);
			}

			return (val is string)
				? new SqlValueExpression(new SqlValue(SqlValueType.STRING, (string)val))
				: expr;
		}

		public bool HasFunction()
		{
			return function != null;
		}
		public string GetFunctionName()
		{
			return (function == null) ? "" : function.GetName();
		}
	}
	internal partial class ResultSetReader2:IResultSet, IPagedCursor
	{
		public static int BeforeFirst = -1;
		IJoinCursor cursor;
		IQuerySettings settings;
		IDataSession session;
		int position;
		bool useMirorelTime;
		bool firstFetch = true;

		internal ResultSetReader2(IDataSession cxn)
		{
			this.session = cxn;
			this.useMirorelTime = cxn.GetContext().GetBoolOptionFor(DbOptions.UseMIRORELTime, false);
		}

		private ContextBinder CreateBinder()
		{
			return new ContextBinder(settings);
		}
		private SelectBuilder CreateSelectBuilder(IQueryContext tbls, bool seqtc)
		{
			if (!seqtc)
				return new SelectBuilder(settings, session, tbls);
			else
				return new UnionLimitOffset(settings, session, tbls);
		}
		private SelectPlanner CreateSelectPlanner(IQuerySettings tc, SqlStatement tbl)
		{
			return new SelectPlanner(tc, session, tbl, null);
		}
		private UnionColumnBuilder CreateUnionPlanner(IQuerySettings tc, SqlStatement tbl)
		{
			return new UnionColumnBuilder(tc, session, tbl, null);
		}
		private object GetCellValue(int pos)
		{
			return cursor == null ? null : cursor.GetResult().GetRows()[position].Get(pos).GetValue();
		}
		private void Initialize()
		{
		}
		private void Release()
		{
			if (cursor != null)
				cursor.Close(true);
			cursor = null;
		}
		/// <summary>
		/// Builds the query context, plans and opens the cursor, then rewinds so the first Next
		/// reads row 0.
		/// </summary>
		internal void Open(IDataStatement stmt, QueryParameterCollection parms, int rowsLimit, QueryPlan engine)
		{
			try
			{
				IQuerySettings tc = new QueryContext(stmt, parms, rowsLimit, engine);
				cursor = this.BuildResult(tc);
				this.Rewind();
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// The binder visits the join source first to bind table contexts; the select builder then
		/// visits it to produce the cursor. Union statements use the UnionLimitOffset builder and a
		/// UnionColumnBuilder source, all others SelectBuilder and SelectPlanner.
		/// </summary>
		protected IJoinCursor BuildResult(IQuerySettings tc)
		{
			this.settings = tc;
			Initialize();
			ContextBinder pfold = CreateBinder();
			JoinSource<IQuerySettings> tuplure = this.CreateJoinSource(tc);
			tuplure.Accept<IQueryContext>(pfold);
			SqlQueryStatement dns = tc.GetStatement().GetQuery().GetQuery().GetSelect();
			// For a SelectSnapshot the snapshot's own select list replaces the columns in the
			// bound context.
			if (dns is SelectSnapshot)
				pfold.GetContext().SetColumns(((SelectSnapshot)dns).GetColumns());
			SelectBuilder oibag = CreateSelectBuilder(pfold.GetContext(), dns is SqlSelectUnionStatement);
			tuplure.Accept<IJoinCursor>(oibag);
			return ((IJoinCursor)oibag.GetContext());
		}
		private JoinSource<IQuerySettings> CreateJoinSource(IQuerySettings tc)
		{
			SqlQueryStatement ccloid = tc.GetStatement().GetQuery().GetQuery().GetSelect();
			return (ccloid is SqlSelectUnionStatement)
				? CreateUnionPlanner(tc, ccloid)
				: CreateSelectPlanner(tc, ccloid);
		}

		private bool Rewind()
		{
			if (this.cursor == null)
				return false;
			this.position = BeforeFirst;
			firstFetch = true;
			return true;
		}
		private int GetBufferedCount()
		{
			IJoinResult Pi = ((cursor == null) ? null : cursor.GetResult());
			return (Pi != null) ? Pi.GetRows().Count : 0;
		}
		/// <summary>
		/// Moves position to the first row of the new page. The flag passed to FetchNext is true
		/// only on the first fetch after Open or a rewind.
		/// </summary>
		private bool FetchNextPage()
		{
			position = BeforeFirst + 1;

			bool ch = firstFetch;
			firstFetch = false;

			return this.cursor.FetchNext(ch);
		}
		/// <summary>
		/// Logs the 1-based position and the size of the page buffered before advancing. Moves
		/// within the buffered page while rows remain; otherwise the result is whether the next
		/// page could be fetched. Example: with 3 buffered rows and position 2, the step to 3
		/// fetches the next page.
		/// </summary>
		public bool Next()
		{
			ILogger logger = settings.GetConnection().GetLogger();
			if (logger != null)
			{
				int curentfLength = this.GetBufferedCount();
				QueryContext.LogMessage("ExecRS.Cursor: " + (this.position + 1) + " of " + curentfLength, logger);
			}
			if (cursor == null)
				return false;

			int Cmnt = cursor.GetResult().GetRows().Count;
			position = position + 1;

			return (position < Cmnt) || FetchNextPage();
		}
		public bool Previous()
		{
			return false;
		}
		public ColumnInfo[] GetMetadata()
		{
			return this.cursor.GetColumnInfos();
		}
		public void Close()
		{
			Release();
		}
		public int GetRowsAffected()
		{
			return -1;
		}
		/// <summary>
		/// Only a move to BeforeFirst is supported; any other position returns false.
		/// </summary>
		public bool Absolute(int pos)
		{
			if (pos != BeforeFirst)
				return false;
			return Rewind();
		}
		public int GetColumnCount()
		{
			return cursor.GetColumnCount();
		}
		public object GetValue(int ordinal)
		{
			return GetValue(ordinal, GetMetadata()[ordinal].GetDataType());
		}
		/// <summary>
		/// Reads the cell from the current page and converts it toward targetType. Nulls are
		/// returned as is, and DateTime values are wrapped in DateValue with a literal kind taken
		/// from the column type. A target of -99, or one equal to the column type, returns the
		/// native value. Otherwise the value is formatted as text, with a seconds or milliseconds
		/// time pattern for column type 17; target 16 returns that text, and any other target is
		/// converted from it using the column scale.
		/// </summary>
		public object GetValue(int ordinal, int targetType)
		{
			object csmp = GetCellValue(ordinal);
			if (csmp == null)
				return csmp;
			bool isdate = (csmp is DateTime);
			if (isdate)
				csmp = new DateValue((DateTime)csmp);
			if (targetType == -99)
			{
				if (isdate)
					DataValue.ApplyLiteralKind((DateValue)csmp, GetMetadata()[ordinal].GetDataType());
				return csmp;
			}
			ColumnInfo[] tbls = GetMetadata();
			int sdf = tbls[ordinal].GetDataType();

			if (isdate)
				DataValue.ApplyLiteralKind((DateValue)csmp, sdf);

			if (targetType == sdf)
				return csmp;

			string sval;
			if (sdf == 17)
			{
				string sfmt = null;
				if (csmp is DateValue)
					sfmt = ((DateValue)csmp).GetMillisecond() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";
				else
					sfmt = ((TimeBase)csmp).GetFraction() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";

				sval = settings.GetFormatter(true).FormatWithPattern(csmp, sfmt);
			}
			else
				sval = settings.GetFormatter(true).FormatObject(csmp);

			if (targetType == 16)
				return sval;

			int scale = tbls[ordinal].GetScale();
			return settings.GetFormatter(true).ConvertValue(sval, targetType, scale);
		}

		public void AddNextPageWatcher(INextPageWatcher pageWatcher)
		{
			this.cursor.AddNextPageWatcher(pageWatcher);
		}

		public IRowCounter GetWatchers()
		{
			return this.cursor.GetWatchers();
		}
	}
	/// <summary>
	/// Runs a subquery whose single result column feeds an IN list; values are kept as a set of
	/// distinct non-null values.
	/// </summary>
	internal class InListSubquery:SubQueryNode
	{
		internal InListSubquery(SqlSubQueryExpression expr, string field, ICondition bnd, bool ret, IDataSession cxn, IQuerySettings tc):base(expr, field, bnd, ret, true, cxn, tc)
		{
		}
		protected override QueryNode CreateNode(SqlSubQueryExpression expr, string field, ICondition bnd, bool ret, IDataSession cxn, IQuerySettings tc)
		{
			return new InListSubquery(expr, field, bnd, ret, cxn, tc);
		}
		protected override bool HasRows(IResultSet rst)
		{
			return (rst.GetColumnCount() == 1);
		}
		/// <summary>
		/// Null cells are skipped, and AddIfAbsent keeps each value once.
		/// </summary>
		protected override IComparableValue ReadValue(IResultSet rst)
		{
			int num = rst.GetMetadata()[0].GetDataType();
			RowSet s = new RowSet(num, this.GetBuilder());
			while (rst.Next())
			{
				object val = rst.GetValue(0);
				if (val != null)
				{
					IComparableValue pow = new DataValue2(val, num, this.GetBuilder().IsMirorelTimeEnabled());
					s.AddIfAbsent(pow);
				}
			}
			return s;
		}

		public string GetInListSql()
		{
			return BuildInListSql();
		}
		public ItemList<ItemList<SqlExpression>> GetValueRows()
		{
			return BuildValueRows();
		}

		/// <summary>
		/// Returns null when the subquery gave no values; otherwise one single-value row per
		/// non-null value, each as a string literal.
		/// </summary>
		protected virtual ItemList<ItemList<SqlExpression>> BuildValueRows()
		{
			RowSet pin = (RowSet) Execute();
			if (pin.GetRowCount() == 0)
				return null;
			ItemList<ItemList<SqlExpression>> list = new ItemList<ItemList<SqlExpression>>();
			foreach (IComparableValue pow in pin.Keys)
			{
				if (!pow.IsNull())
				{
					string text = GetBuilder().GetFormatter(false).FormatObject(pow.GetValue());
					ItemList<SqlExpression> list2 = new ItemList<SqlExpression>();
					list2.Add(new SqlValueExpression(new SqlValue(SqlValueType.STRING, text)));
					list.Add(list2);
				}
			}
			return list;
		}
		/// <summary>
		/// Produces a text IN list, doubling single quotes inside each value, e.g. it's becomes
		/// 'it''s'. Returns null when there are no rows or no non-null values.
		/// </summary>
		protected virtual string BuildInListSql()
		{
			RowSet pin = (RowSet) Execute();
			if (pin.GetRowCount() == 0)
				return null;
			TextBuilder sb = new TextBuilder();
			sb.Append("IN (");
			bool f = false;
			foreach (IComparableValue pow in pin.Keys)
			{
				if (!pow.IsNull())
				{
					if (f)
						sb.Append(", ");
					string val = GetBuilder().GetFormatter(false).FormatObject(pow.GetValue());
					if (val != null)
						sb.Append("'").Append(val.Replace("'", "''")).Append("'");
					f = true;
				}
			}
			if (!f)
				return null;
			sb.Append(")");
			return sb.ToString();
		}
	}
	/// <summary>
	/// Subquery variant for row-value IN lists, where each result row must have rowLength columns.
	/// </summary>
	internal class RowValueInList:InListSubquery
	{
		int rowLength;
		internal RowValueInList(SqlSubQueryExpression expr, string field, ICondition bnd, bool ret, IDataSession cxn, IQuerySettings tc, int rowLength)
			: base(expr, field, bnd, ret, cxn, tc)
		{
			this.rowLength = rowLength;
		}

		protected override QueryNode CreateNode(SqlSubQueryExpression expr, string field, ICondition bnd, bool ret, IDataSession cxn, IQuerySettings tc)
		{
			return new RowValueInList(expr, field, bnd, ret, cxn, tc, rowLength);
		}
		protected override bool HasRows(IResultSet rst)
		{
			return (rst.GetColumnCount() == rowLength);
		}

		protected override IComparableValue ReadValue(IResultSet rst)
		{
			SqlRowSet s = new SqlRowSet(this.GetBuilder());
			s.LoadRows(rst, GetBuilder());
			return s;
		}

		/// <summary>
		/// Row values have no text form here; callers must use GetValueRows.
		/// </summary>
		protected override string BuildInListSql()
		{
			throw new KeyFormatException("Method not supported");
		}

		/// <summary>
		/// Produces one literal list per result row, writing nulls as NULL literals so that
		/// positions stay aligned across the row.
		/// </summary>
		protected override ItemList<ItemList<SqlExpression>> BuildValueRows()
		{
			SqlRowSet pin = (SqlRowSet)Execute();
			if (pin.GetRowCount() == 0)
				return null;

			ItemList<ItemList<SqlExpression>> cvs = new ItemList<ItemList<SqlExpression>>();
			foreach (ExpandableGroup row in pin.Keys)
			{
				ItemList<SqlExpression> rst = new ItemList<SqlExpression>();
				foreach (IComparableValue tag in row)
				{
					if (tag.IsNull())
						rst.Add(new SqlValueExpression(new SqlValue(SqlValueType.NULL, "NULL")));
					else
					{
						string txt = GetBuilder().GetFormatter(false).FormatObject(tag.GetValue());
						rst.Add(new SqlValueExpression(new SqlValue(SqlValueType.STRING, txt)));
					}
				}
				cvs.Add(rst);
			}
			return cvs;
		}
	}
	/// <summary>
	/// Groups the target values of an IN predicate; it acts as a terminal node in the condition
	/// tree.
	/// </summary>
	internal sealed class InTargetsExpression:ExpressionGroup
	{
		public InTargetsExpression(ICondition bnd):base("IN(targets)", bnd, true)
		{
		}
		/// <summary>
		/// Returns the original column expressions only when every value is a column node whose
		/// table alias matches table's alias; any other value makes it return null.
		/// </summary>
		public SqlExpression[] BuildTargetExpressions(SqlTable table)
		{
			SqlExpression[] exprs = new SqlExpression[Size()];
			int num = 0;
			using (ItemEnumerator2<IComparableValue> values = GetItemEnumerator())
			{
				while (values.MoveNext())
				{
					IComparableValue tag = values.Current;
					if (!(tag is ColumnNode) || !StringUtil.NamesEqual(((ColumnNode)tag).GetTable2().GetAlias(), table.GetAlias()))
						return null;
					exprs[num] = ((ColumnNode)tag).GetOriginalExpression();
					num++;
				}
			}
			return exprs;
		}
		public override bool IsTerminal()
		{
			return true;
		}
		/// <summary>
		/// Asks the root of the condition tree; a group with no parent reports no order.
		/// </summary>
		public override bool HasOrder()
		{
			ICondition v = this;
			while (v.GetParent() != null)
				v = v.GetParent();
			return v != this && v.HasOrder();
		}
		/// <summary>
		/// The group is unknown as soon as any child is.
		/// </summary>
		public override bool IsUnknown()
		{
			using (ItemEnumerator2<ChildNode> children = GetChildren().GetItemEnumerator())
			{
				while (children.MoveNext())
				{
					if (children.Current.IsUnknown())
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A group with at most one value is cloned by the base class; larger groups get an empty
		/// WildcardGroup shell.
		/// </summary>
		public override RowKey CloneShell(bool v)
		{
			if (Size() <= 1)
				return base.CloneShell(v);
			RowKey r = new WildcardGroup();
			return r;
		}
	}
}
