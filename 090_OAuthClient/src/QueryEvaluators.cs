using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The query evaluation of the driver's operations, like 088's readable twins SqlQueryEvaluator and SqlQueryEvaluator2:
	/// which parts of a SELECT the operation applies itself, the rest being left to the engine (a Partial result with the
	/// parts left, by rank). The connection iyy, the query under evaluation iyz. The driver sets no capability (088 reads
	/// them from the connection's options: none here), so grouping, HAVING, ordering, limits, DISTINCT, joins and unions
	/// are the engine's; the WHERE clause is taken part by part where a subclass says so (ValidateExpression, false by
	/// default), a part not taken being recorded under its rank (a, 088's RecordUnsupported).
	/// </summary>
	internal class SqlQueryEvaluator : IQueryEvaluation
	{
		protected internal IConnection iyy;
		protected internal SQLQuery iyz;
		private SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> unsupported;
		private SqlFunctions.ItemList<object> elements;
		private SqlFunctions.TypedHashtable<object, object> tips;

		public virtual IQueryEvaluationResult CanExecute(SQLQuery query)
		{
			lock (this)
			{
				this.iyz = query;
				this.unsupported = new SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>>();
				this.elements = new SqlFunctions.ItemList<object>();
				this.tips = new SqlFunctions.TypedHashtable<object, object>();
				SqlParser parser = query == null ? null : query.GetQuery();
				SqlSelectStatement select = parser == null ? null : parser.GetStatement() as SqlSelectStatement;
				if (select == null)
				{
					return new EmptyEvaluationResult(ResultInfo.None);
				}
				bool complete = !select.IsDistinct() && select.GetHavingClause() == null && select.GetLimitExpr() == null && select.GetOffsetExpr() == null
					&& Empty(select.GetGroupBy()) && Empty(select.GetOrderBy()) && Empty(select.GetJoins());
				if (select.GetCriteria() != null && !this.ValidateExpression(select.GetCriteria()))
				{
					complete = false;
				}
				return new EvaluationResult(complete && this.elements.Count == 0 ? ResultInfo.Complete : ResultInfo.Partial, query, this.elements, this.unsupported, this.tips);
			}
		}

		public virtual IQueryEvaluationResult CanExecuteCUD(SQLQuery query) { return new EmptyEvaluationResult(ResultInfo.None); }

		public virtual void SetConnection(IDataConnection connection) { this.iyy = connection as IConnection; }

		public IDataConnection GetConnection() { return this.iyy; }

		/// <summary>Whether the operation applies a part of the WHERE clause itself: none by default, the whole clause left.</summary>
		protected internal virtual bool ValidateExpression(SqlExpression expression)
		{
			this.a(expression, OperationRank.Where);
			return false;
		}

		/// <summary>A part left to the engine, under its rank.</summary>
		protected internal void a(SqlExpression expression, OperationRank rank)
		{
			SqlFunctions.ItemList<object> list = this.unsupported.ContainsKey(rank) ? (SqlFunctions.ItemList<object>)this.unsupported[rank] : null;
			if (list == null)
			{
				list = new SqlFunctions.ItemList<object>();
				this.unsupported[rank] = list;
			}
			if (expression != null)
			{
				list.Add(expression);
				this.elements.Add(expression);
			}
		}

		/// <summary>What the operation does with a part it takes (088's AddExecutionTip).</summary>
		protected internal void AddExecutionTip(object part, object tip) { this.tips[part] = tip; }

		private static bool Empty<T>(SqlCollection<T> items) { return items == null || items.Size() == 0; }

		private sealed class EvaluationResult : IQueryEvaluationResult
		{
			private readonly ResultInfo info;
			private readonly SQLQuery query;
			private readonly SqlFunctions.ItemList<object> elements;
			private readonly SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> operations;
			private readonly SqlFunctions.TypedHashtable<object, object> tips;

			public EvaluationResult(ResultInfo info, SQLQuery query, SqlFunctions.ItemList<object> elements, SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> operations, SqlFunctions.TypedHashtable<object, object> tips)
			{
				this.info = info;
				this.query = query;
				this.elements = elements;
				this.operations = operations;
				this.tips = tips;
			}

			public ResultInfo GetResultInfo() { return this.info; }

			public SQLQuery GetExecutableQuery() { return this.query; }

			public SqlFunctions.ItemList<object> GetUnsupportedElements() { return this.elements; }

			public SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> GetUnsupportedOperations() { return this.operations; }

			public SqlFunctions.TypedHashtable<object, object> GetExecutionTips() { return this.tips; }
		}
	}

	/// <summary>
	/// The query evaluation that DataAccessFactory gives the engine (QueryEvaluation: FileOps.cs' SliceColumnCriteria), like
	/// 088's SqlQueryEvaluator2.ResolveCriterionValue (the same three arguments, an object back): each comparison of the
	/// WHERE clause on a column is offered to MatchSliceColumn with its table and column; an answer that converts it
	/// (GI CONVERT) is the criterion's execution tip, the criterion being the operation's (the query slicer's column, cut
	/// into one request per value), an answer that leaves it (DIRECT) leaves it to the engine. GetConnection gives the
	/// connection as the driver's IConnection.
	/// </summary>
	internal abstract class SliceQueryEvaluator : SqlQueryEvaluator
	{
		protected internal virtual object MatchSliceColumn(SqlCriteria criteria, SqlTable table, string column) { return null; }

		public new IConnection GetConnection() { return this.iyy; }

		protected internal override bool ValidateExpression(SqlExpression expression)
		{
			SqlCondition condition = expression as SqlCondition;
			if (condition != null && condition.GetLogicOp() == SqlLogicalOperator.And)
			{
				bool left = this.ValidateExpression(condition.GetLeft());
				return this.ValidateExpression(condition.GetRight()) && left;
			}
			SqlCriteria criteria = expression as SqlCriteria;
			SqlGeneralColumn column = criteria == null ? null : criteria.GetLeft() as SqlGeneralColumn;
			SqlStatement statement = this.iyz == null || this.iyz.GetQuery() == null ? null : this.iyz.GetQuery().GetStatement();
			if (column != null && statement != null && statement.GetTable() != null)
			{
				GI match = this.MatchSliceColumn(criteria, statement.GetTable(), criteria.GetResolvedLeftName()) as GI;
				if (match != null && match.Kind == GI.sF.CONVERT)
				{
					this.AddExecutionTip(criteria, match);
					return true;
				}
			}
			this.a(expression, OperationRank.Where);
			return false;
		}
	}

	/// <summary>How a criterion on a slice column is taken (088's QuantifierState): DIRECT left as it is, CONVERT cut into requests; with its rank.</summary>
	internal sealed class GI
	{
		public enum sF
		{
			DIRECT,
			CONVERT
		}

		public readonly sF Kind;

		public readonly int Rank;

		public GI(sF kind, int rank)
		{
			this.Kind = kind;
			this.Rank = rank;
		}
	}
}
