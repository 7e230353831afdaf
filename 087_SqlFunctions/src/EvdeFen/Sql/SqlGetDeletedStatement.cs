/*
 * Parses and holds a statement of the form keyword FROM table with optional WHERE, ORDER BY and
 * LIMIT clauses, and supports criteria edits, visiting and deep cloning. The tokenizer constructor
 * reads the clauses in a fixed order (table name, WHERE, ORDER BY, then LIMIT with offset), so the
 * query text must follow that order. ORDER BY and LIMIT are parsed into a throwaway select
 * statement and copied out of it.
 */
using System;
namespace EvdeFen.Sql {
	public class SqlGetDeletedStatement:SqlStatement {
		private SqlConditionNode condition;

		protected SqlCollection<SqlOrderSpec> orderBy = new SqlCollection<SqlOrderSpec>();

		protected SqlExpression limitExpr;

		protected SqlExpression offsetExpr;

		public SqlGetDeletedStatement(SqlTokenizer tokenizer,Dialect dialectProcessor):base(dialectProcessor) {
			// Skips the leading statement keyword so the next token must be FROM.
			tokenizer.NextToken();
			tokenizer.EnsureNextToken("FROM");
			this.ParseTableName(tokenizer);
			this.condition = SqlFunctions.AliasHelper.ParseOptionalWhere(tokenizer, this);
			// This temporary select statement lets the select-clause parsers fill ORDER BY, LIMIT
			// and offset. Only those three results are kept, and the temporary statement is then
			// dropped.
			SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(this.GetDialectProcessor());
			SqlFunctions.AliasHelper.ParseOptionalOrderBy(sqlSelectStatement, tokenizer);
			SqlFunctions.AliasHelper.ParseOptionalLimit(sqlSelectStatement, tokenizer);
			this.orderBy = sqlSelectStatement.GetOrderBy();
			this.limitExpr = sqlSelectStatement.GetLimitExpr();
			this.offsetExpr = sqlSelectStatement.GetOffsetExpr();
		}

		public SqlGetDeletedStatement(Dialect dialectProcessor):base(dialectProcessor) {
		}

		/// <summary>
		/// Creates an instance with no dialect and lets Copy fill it from this one.
		/// </summary>
		public override object Clone() {
			SqlGetDeletedStatement sqlGetDeletedStatement = new SqlGetDeletedStatement((Dialect)null);
			sqlGetDeletedStatement.Copy(this);
			return sqlGetDeletedStatement;
		}

		/// <summary>
		/// Deep-clones the condition, order-by list and limit and offset expressions so the clone
		/// shares none of them with the source. Null parts stay null.
		/// </summary>
		protected override void Copy(SqlStatement obj) {
			base.Copy(obj);
			SqlGetDeletedStatement sqlGetDeletedStatement = (SqlGetDeletedStatement)obj;
			this.condition = ((sqlGetDeletedStatement.condition == null) ? null : ((SqlConditionNode)sqlGetDeletedStatement.condition.Clone()));
			this.orderBy = ((sqlGetDeletedStatement.orderBy == null) ? null : ((SqlCollection<SqlOrderSpec>)sqlGetDeletedStatement.orderBy.Clone()));
			this.limitExpr = ((sqlGetDeletedStatement.limitExpr == null) ? null : ((SqlExpression)sqlGetDeletedStatement.limitExpr.Clone()));
			this.offsetExpr = ((sqlGetDeletedStatement.offsetExpr == null) ? null : ((SqlExpression)sqlGetDeletedStatement.offsetExpr.Clone()));
		}

		/// <summary>
		/// Only the table and the condition are visited. Order-by, limit and offset expressions are
		/// not passed to the visitor.
		/// </summary>
		public override void Accept(ISqlQueryVisitor visitor) {
			if (this.table != null) {
				this.table.Accept(visitor);
			}
			if (this.condition != null) {
				this.condition.Accept(visitor);
			}
		}

		public override SqlConditionNode GetCriteria() {
			return this.condition;
		}

		public override void SetCriteria(SqlConditionNode criteria) {
			this.condition = criteria;
		}

		/// <summary>
		/// ANDs the new condition onto any existing one. For example, an existing a = 1 plus b = 2
		/// becomes (a = 1) AND (b = 2). With no existing condition, the new one is stored alone.
		/// </summary>
		public override void AddCondition(SqlConditionNode cond) {
			if (this.condition == null) {
				this.condition = cond;
				return;
			}
			this.condition = new SqlCondition(this.condition, SqlLogicalOperator.And, cond);
		}

		public void SetOrderBy(SqlCollection<SqlOrderSpec> orderBy) {
			this.orderBy = orderBy;
		}

		public SqlCollection<SqlOrderSpec> GetOrderBy() {
			return this.orderBy;
		}

		public void SetLimitExpr(SqlExpression limit) {
			this.limitExpr = limit;
		}

		public SqlExpression GetLimitExpr() {
			return this.limitExpr;
		}

		public void SetOffsetExpr(SqlExpression offset) {
			this.offsetExpr = offset;
		}

		public SqlExpression GetOffsetExpr() {
			return this.offsetExpr;
		}

		private void ParseTableName(SqlTokenizer tokenizer) {
			// Peeks without consuming, so a missing name or a WHERE right after FROM gives a
			// specific error before the table parser runs.
			SqlToken sqlToken = tokenizer.LookaheadToken2();
			if (sqlToken.IsEmpty()) {
				throw tokenizer.MalformedSql(SqlFunctions.StringHelper.Format("Expected table name but statement ended prematurely.", new object[0]));
			}
			if (sqlToken.Equals("WHERE")) {
				throw tokenizer.MalformedSql(SqlFunctions.StringHelper.Format("Expected table name before WHERE keyword.", new object[0]));
			}
			SqlTable sqlTable = SqlFunctions.AliasHelper.ParseTable(tokenizer, this.GetDialectProcessor());
			this.tableName = sqlTable.GetName();
			// The stored table is rebuilt from catalog, schema and name, with the name passed in
			// both of the last two slots.
			this.table = new SqlTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), this.tableName, this.tableName);
		}
	}
}
