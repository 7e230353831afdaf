/*
 * Column node whose value comes from running a sub-query through a data session. Execute binds the
 * sub-query's parameters, compiles and runs it, checks the result with HasRows, and reads and
 * caches the value with ReadValue. ResolveValue clears that cache first unless caching is on, so
 * uncached nodes run the query on every call. Subclasses supply the row check, the value reading
 * and the node used for copies.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class SubQueryNode : ValueColumnNode
	{
		private SqlSubQueryExpression subQuery;

		private IDataSession session;

		private IQuerySettings settings;

		private IComparableValue cachedValue;

		private string subQueryName;

		private bool cacheResult;

		private bool correlated;

		internal static int[] sharedIndexes;

		internal SubQueryNode(SqlSubQueryExpression subQuery, string name, ICondition parent, bool correlated, bool cacheResult, IDataSession session, IQuerySettings settings) : base(subQuery, parent, name, name)
		{
			this.subQuery = subQuery;
			IDataAccess dataAccess = session.GetAccess();
			try
			{
				// Walks the access chain to the first IDataSession. Exceptions during the walk are
				// ignored, and the passed session is used when none is found.
				while (dataAccess != null && !(dataAccess is IDataSession))
				{
					dataAccess = dataAccess.GetNext();
				}
			}
			catch (Exception)
			{
			}
			this.session = (dataAccess == null ? session : (IDataSession)dataAccess);
			this.settings = settings;
			this.subQueryName = name;
			this.cacheResult = cacheResult;
			this.correlated = correlated;
		}

		protected ColumnInfo CreateColumnInfo(int ordinal, int dataType)
		{
			// Uses the sub-query name as column name and alias, with display length 2000.
			return new MetaInfo(ordinal, "", "", this.GetAlias4(), this.GetAlias4(), this.subQueryName, this.subQueryName, dataType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
		}

		protected virtual ColumnInfo CreateTypedColumnInfo(int ordinal, int dataType)
		{
			// Ignores dataType and uses the same type code 16 as the fallback in GetColumnInfo;
			// subclasses may override it.
			return this.CreateColumnInfo(ordinal, 16);
		}

		protected virtual ConditionProcessor BindParameters(SqlQueryStatement query, QueryParameterCollection parameters)
		{
			// Adds one QueryParameter per parameter in the sub-query, with its name, type and
			// value; no processor is returned here.
			foreach (SqlValueExpression sqlValueExpression in query.GetParameterList())
			{
				QueryParameter queryParameter = new QueryParameter(sqlValueExpression.GetParameterName(), sqlValueExpression.GetParameterDataType(), sqlValueExpression.GetParameterValue());
				parameters.Add(queryParameter);
			}
			return null;
		}

		protected IQuerySettings GetBuilder()
		{
			return this.settings;
		}

		protected IComparableValue Execute()
		{
			// A cached value skips execution entirely.
			if (this.cachedValue != null)
			{
				return this.cachedValue;
			}
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			ConditionProcessor processor = this.RunBindParameters(queryParameterCollection);
			IResultSet resultSet = null;
			try
			{
				SqlQueryStatement query = this.subQuery.GetQuery();
				if (ExecModel.tracing)
				{
					ExecModel.TraceLine("*** Executing correlated or scalar sub-query *** ->\n\t" + query);
				}
				IStatementContext context = this.session.Compile(this.settings.GetStatement(), new SqlParser(query), processor);
				resultSet = this.session.ExecuteReader(context, queryParameterCollection, 0, false);
				// A failed row check throws an exception containing the sub-query's SQL text.
				if (!this.CheckRows(resultSet))
				{
					string sql = SqlBuilder.CreateBuilder().Build(query);
					throw new Exception("Sub-query is wrong or not supported: " + sql);
				}
				this.cachedValue = this.ReadResult(resultSet);
				return this.cachedValue;
			}
			finally
			{
				// The result set is closed whether reading succeeds or throws.
				if (resultSet != null)
				{
					resultSet.Close();
				}
			}
		}

		public override int GetValueKind()
		{
			if (this.cachedValue == null)
			{
				return -99;
			}
			return this.cachedValue.GetValueKind();
		}

		public override bool HasCorrelation()
		{
			if (this.GetParent() != null && this.GetParent().HasCorrelation())
			{
				return true;
			}
			// Correlated when the parent reports correlation or the node was built as correlated.
			return this.correlated;
		}

		public override void Link(ChildNode oldNode, ChildNode newNode)
		{
		}

		public override ItemList<ChildNode> GetLinks()
		{
			return null;
		}

		public override bool HasExpression()
		{
			return true;
		}

		public override int CompareValue(IComparableValue other, IQuerySettings settings)
		{
			int num;
			try
			{
				// Returns 0 only for another SubQueryNode holding the same original expression
				// object; everything else, including an exception, gives -1.
				num = (!(other is SubQueryNode) ? -1 : object.ReferenceEquals(this.GetOriginalExpression(), ((SubQueryNode)other).GetOriginalExpression()) ? 0 : -1);
			}
			catch (Exception)
			{
				num = -1;
			}
			return num;
		}

		public override void BindTo(IQueryContext context)
		{
		}

		public override IComparableValue ResolveValue(IRow row)
		{
			// Without caching, every row re-runs the sub-query.
			if (!this.cacheResult)
			{
				this.cachedValue = null;
			}
			return this.Execute();
		}

		public override IComparableValue GetRowValue(IRow row)
		{
			return this.ResolveValue(row);
		}

		protected override QueryNode CreateCopy()
		{
			return this.CreateNode(this.subQuery, this.subQueryName, this.GetParent(), this.correlated, this.session, this.settings);
		}

		public override ColumnInfo GetColumnInfo(int ordinal, int dataType)
		{
			ColumnInfo columnInfo = null;
			try
			{
				columnInfo = this.CreateTypedColumnInfo(ordinal, dataType);
			}
			catch (Exception)
			{
			}
			// Falls back to type 16 when the typed info throws or returns null.
			if (columnInfo == null)
			{
				return this.CreateColumnInfo(ordinal, 16);
			}
			return columnInfo;
		}

		private ConditionProcessor RunBindParameters(QueryParameterCollection parameters)
		{
			ConditionProcessor processor;
			try
			{
				processor = this.BindParameters(this.subQuery.GetQuery(), parameters);
			}
			catch (Exception)
			{
				throw;
			}
			return processor;
		}

		protected abstract IComparableValue ReadValue(IResultSet resultSet);

		protected abstract bool HasRows(IResultSet resultSet);

		private bool CheckRows(IResultSet resultSet)
		{
			bool flag;
			try
			{
				flag = this.HasRows(resultSet);
			}
			catch (Exception)
			{
				throw;
			}
			return flag;
		}

		protected abstract QueryNode CreateNode(SqlSubQueryExpression subQuery, string name, ICondition parent, bool correlated, IDataSession session, IQuerySettings settings);

		private IComparableValue ReadResult(IResultSet resultSet)
		{
			IComparableValue result;
			try
			{
				result = this.ReadValue(resultSet);
			}
			catch (Exception)
			{
				throw;
			}
			return result;
		}
	}
}
