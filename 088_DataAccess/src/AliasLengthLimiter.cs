/*
 * Rewrites parsed SQL statements in several normalization passes: it shortens over-long generated
 * aliases of formula columns, swaps GROUP BY/ORDER BY entries between select-list aliases and the
 * expressions they name, rewrites one negated CASE pattern, merges OR-ed equality and IN tests on
 * one column into a single IN, and turns RIGHT JOINs into LEFT JOINs. The NormalizationStage
 * passes skip non-query statements, run each side of a union separately, run a TableAliasVisitor
 * over the statement before inspecting it, and then change the SELECT statement in place. The
 * SqlModifier passes instead return a replacement for each condition node they visit.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Truncate generated aliases of formula columns that are longer than 128 characters.
	/// </summary>
	internal sealed class AliasLengthLimiter : NormalizationStage
	{
		public AliasLengthLimiter(NormalizationStage factory, IList<System.Exception> errors) : base(factory, errors)
		{
		}

		/// <summary>
		/// Only formula columns whose alias is still the generated one are changed; an alias the
		/// query gave explicitly is kept even when long.
		/// </summary>
		public override void ExecuteStatement(SqlStatement stmt, IDataMetadata metadata)
		{
			// Non-query statements have no select list, so they are left untouched.
			if (!(stmt is SqlQueryStatement))
			{
				return;
			}
			// Each side of a union is a full query with its own select list; nested unions are
			// handled by the same recursion.
			if (stmt is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement) stmt).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement) stmt).GetRight(), metadata);
				return;
			}
			// Table aliases are resolved before the columns are read, so later passes see the
			// columns in resolved form.
			TableAliasVisitor resolver = new TableAliasVisitor(this, Errors, metadata);
			stmt.Accept(resolver);
			// Any query statement that is not a union reaches this cast, so it must be a
			// SqlSelectStatement.
			SqlSelectStatement select = (SqlSelectStatement) stmt;
			SqlCollection<SqlColumn> newColumns = new SqlCollection<SqlColumn>();
			bool changed = false;
			foreach (SqlColumn column in select.GetColumns())
			{
				// The alias counts as generated when StringUtil.Iq matches it against the alias a
				// fresh SqlFormulaColumn with the same name and parameters would get; only such
				// aliases over 128 characters are rebuilt.
				if (column is SqlFormulaColumn && StringUtil.Iq(column.GetAlias(), new SqlFormulaColumn(column.GetColumnName(), ((SqlFormulaColumn) column).GetParameters()).GetAlias()) && column.GetAlias().Length > 128)
				{
					changed = true;
					string name = column.GetAlias();
					name = StringSlicer.T(name, 0, 128);
					// The replacement keeps the column name, parameters, HasAlias flag and OVER
					// clause; only the alias text passed through StringSlicer.T differs.
					newColumns.Add(new SqlFormulaColumn(column.GetColumnName(), name, ((SqlFormulaColumn) column).GetParameters(), column.HasAlias(), ((SqlFormulaColumn) column).GetOverClause()));
				}
				else
				{
					// Unchanged columns are carried over as the same objects and in the same
					// order.
					newColumns.Add(column);
				}
			}
			// The select list is replaced only when at least one column was rebuilt, so statements
			// without long generated aliases keep their original collection.
			if (changed)
			{
				select.SetColumns(newColumns);
			}
		}
	}

	/// <summary>
	/// Detect columns in the GROUP BY/ORDER BY clause that match aliases in the
	/// SELECT list.
	/// </summary>
	internal sealed partial class ClauseAliasResolver : NormalizationStage
	{
		/// <summary>
		/// Set once per stage; decides whether ExecuteStatement works on the GROUP BY or the ORDER
		/// BY clause.
		/// </summary>
		private readonly CLAUSE_TYPE clauseType;
		private readonly AliasResolver aliasResolver;

		public ClauseAliasResolver(NormalizationStage factory, IList<System.Exception> errors, CLAUSE_TYPE tpe) : base(factory, errors)
		{
			this.clauseType = tpe;
			// One resolver is reused for every statement this stage handles; its column list is
			// replaced on each run through SetColumns.
			this.aliasResolver = new AliasResolver(clauseType);
		}

		public override void ExecuteStatement(SqlStatement stmt, IDataMetadata metadata)
		{
			if (!(stmt is SqlQueryStatement))
			{
				return;
			}
			if (stmt is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement) stmt).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement) stmt).GetRight(), metadata);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement) stmt;
			// Selects without a table are skipped before alias resolution.
			if (select.GetTable() == null)
			{
				return;
			}
			TableAliasVisitor resolver = new TableAliasVisitor(this, Errors, metadata);
			stmt.Accept(resolver);
			// An empty target clause has nothing to resolve, so the pass stops here.
			if (this.clauseType == CLAUSE_TYPE.GROUPBY && select.GetGroupBy().Size() == 0)
			{
				return;
			}
			if (this.clauseType == CLAUSE_TYPE.ORDERBY && select.GetOrderBy().Size() == 0)
			{
				return;
			}
			// Only columns with an alias can be named by alias in the clause, so only those are
			// handed to the resolver.
			SqlCollection<SqlColumn> aliasedColumns = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in select.GetColumns())
			{
				if (column.HasAlias())
				{
					aliasedColumns.Add(column);
				}
			}
			this.aliasResolver.SetColumns(aliasedColumns);
			if (this.clauseType == CLAUSE_TYPE.GROUPBY)
			{
				SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
				for (int i = 0; i < groupBy.Size(); i++)
				{
					// The resolver is passed to CriteriaChecks.a with a null parent; the entry is
					// written back only if a different object comes back.
					SqlExpression expr = CriteriaChecks.a(groupBy.Get(i), null, aliasResolver);
					if (!ReferenceEquals(expr, groupBy.Get(i)))
					{
						groupBy.Set(i, expr);
					}
				}
				// The rebuilt list is stored together with the statement's existing GetEachGroupBy
				// value, so that setting is kept.
				select.SetGroupByClause(groupBy, select.GetEachGroupBy());
			}
			if (this.clauseType == CLAUSE_TYPE.ORDERBY)
			{
				SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
				for (int i = 0; i < orderBy.Size(); i++)
				{
					SqlOrderSpec orderSpec = orderBy.Get(i);
					SqlExpression origExpr = orderSpec.GetExpr();
					SqlExpression expr = CriteriaChecks.a(origExpr, null, aliasResolver);
					if (!ReferenceEquals(expr, origExpr))
					{
						// SqlOrderSpec is rebuilt rather than changed so the sort direction and
						// both NULL-ordering settings carry over to the new expression.
						orderBy.Set(i, new SqlOrderSpec(expr, orderSpec.GetOrder(), orderSpec.IsNullsFirst(), orderSpec.HasNulls()));
					}
				}
				select.SetOrderBy(orderBy);
			}
		}

		internal sealed partial class AliasResolver : ExpressionVisitorBase
		{
			/// <summary>
			/// Must be set through SetColumns before either method runs; both methods read it.
			/// </summary>
			private SqlCollection<SqlColumn> aliasedColumns;
			private readonly CLAUSE_TYPE clauseType;

			public void SetColumns(SqlCollection<SqlColumn> aliasedColumns)
			{
				this.aliasedColumns = aliasedColumns;
			}

			public AliasResolver(CLAUSE_TYPE clause)
			{
				this.clauseType = clause;
			}

			/// <summary>
			/// In GROUP BY only a top-level column (null parent) may be an alias reference, while
			/// in ORDER BY a column at any depth may be. The match compares the column's alias
			/// against each aliased select column with StringUtil.Iq; for "SELECT a+b AS total ...
			/// ORDER BY total", total matches.
			/// </summary>
			public bool IsAliasReference(SqlExpression expr, SqlExpression parent)
			{
				if (expr is SqlGeneralColumn)
				{
					if (((parent == null) && (this.clauseType == CLAUSE_TYPE.GROUPBY)) || (this.clauseType == CLAUSE_TYPE.ORDERBY))
					{
						string colAlias = ((SqlGeneralColumn) expr).GetAlias();
						foreach (SqlColumn column in aliasedColumns)
						{
							if (StringUtil.Iq(column.GetAlias(), colAlias))
							{
								return true;
							}
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Returns a column built from the first aliased select column whose alias matches,
			/// with its alias set to null, so "ORDER BY total" gets the aliased expression itself.
			/// If nothing matches the input is returned unchanged, which callers detect by
			/// reference.
			/// </summary>
			public SqlExpression ReplaceAliasReference(SqlExpression expr, SqlExpression parent)
			{
				string colAlias = ((SqlGeneralColumn) expr).GetAlias();
				foreach (SqlColumn column in this.aliasedColumns)
				{
					if (StringUtil.Iq(column.GetAlias(), colAlias))
					{
						ColumnBuilder builder = new ColumnBuilder();
						return builder.WithExpression(column).WithAlias(null).Build();
					}
				}
				return expr;
			}
		}
	}

	/// <summary>
	/// Detect columns in the GROUP BY/ORDER BY clause that match formula columns in the
	/// SELECT list. Replace the corresponding column with an alias.
	/// </summary>
	internal sealed partial class ClauseFormulaResolver : NormalizationStage
	{
		/// <summary>
		/// Set once per stage; decides whether the GROUP BY or the ORDER BY clause is rewritten.
		/// </summary>
		private readonly CLAUSE_TYPE clauseType;
		/// <summary>
		/// One matcher serves every statement; CaptureFormulas resets its state on each run.
		/// </summary>
		private readonly FormulaMatcher matcher = new FormulaMatcher();

		public ClauseFormulaResolver(NormalizationStage factory, IList<System.Exception> errors, CLAUSE_TYPE tpe) : base(factory, errors)
		{
			this.clauseType = tpe;
		}

		public override void ExecuteStatement(SqlStatement stmt, IDataMetadata metadata)
		{
			if (!(stmt is SqlQueryStatement))
			{
				return;
			}
			if (stmt is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement) stmt).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement) stmt).GetRight(), metadata);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement) stmt;
			// Selects without a table are skipped before any formula matching.
			if (select.GetTable() == null)
			{
				return;
			}
			TableAliasVisitor resolver = new TableAliasVisitor(this, Errors, metadata);
			stmt.Accept(resolver);
			// An empty target clause has nothing to match, so the pass stops here.
			if (this.clauseType == CLAUSE_TYPE.GROUPBY && select.GetGroupBy().Size() == 0)
			{
				return;
			}
			if (this.clauseType == CLAUSE_TYPE.ORDERBY && select.GetOrderBy().Size() == 0)
			{
				return;
			}
			SqlCollection<SqlColumn> aliasedColumns = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in select.GetColumns())
			{
				if (column.HasAlias())
				{
					aliasedColumns.Add(column);
				}
			}
			// Formula text is captured once per statement, before the clause entries are compared
			// against it.
			this.matcher.CaptureFormulas(aliasedColumns);
			if (this.clauseType == CLAUSE_TYPE.GROUPBY)
			{
				SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
				for (int i = 0; i < groupBy.Size(); i++)
				{
					// The matcher is passed to CriteriaChecks.a with a null parent; the entry is
					// replaced only when a new object comes back.
					SqlExpression expr = CriteriaChecks.a(groupBy.Get(i), null, matcher);
					if (!ReferenceEquals(expr, groupBy.Get(i)))
					{
						groupBy.Set(i, expr);
					}
				}
				select.SetGroupByClause(groupBy, select.GetEachGroupBy());
			}
			if (this.clauseType == CLAUSE_TYPE.ORDERBY)
			{
				SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
				for (int i = 0; i < orderBy.Size(); i++)
				{
					SqlOrderSpec orderSpec = orderBy.Get(i);
					SqlExpression origExpr = orderSpec.GetExpr();
					SqlExpression expr = CriteriaChecks.a(origExpr, null, matcher);
					if (!ReferenceEquals(expr, origExpr))
					{
						// The order entry is rebuilt so its direction and NULL-ordering settings
						// stay with the replaced expression.
						orderBy.Set(i, new SqlOrderSpec(expr, orderSpec.GetOrder(), orderSpec.IsNullsFirst(), orderSpec.HasNulls()));
					}
				}
				select.SetOrderBy(orderBy);
			}
		}

		internal sealed partial class FormulaMatcher : ExpressionVisitorBase
		{
			private SqlCollection<SqlColumn> aliasedColumns;
			private ItemList2<string> formulas;
			private SqlBuilder builder;

			/// <summary>
			/// If creating the SQL builder throws, builder stays null and the matcher then never
			/// matches or replaces anything.
			/// </summary>
			public FormulaMatcher()
			{
				try
				{
					builder = SqlBuilder.CreateBuilder();
				}
				catch (System.Exception)
				{
				}
			}

			/// <summary>
			/// Builds a list parallel to aliasedColumns: position i holds the SQL text of column i,
			/// or null when the column is not a formula or building its text throws. Keeping one
			/// entry per column lets the lookup methods use the same index for both lists.
			/// </summary>
			public void CaptureFormulas(SqlCollection<SqlColumn> aliasedColumns)
			{
				this.aliasedColumns = aliasedColumns;
				formulas = new ItemList2<string>();
				foreach (SqlColumn column in aliasedColumns)
				{
					bool added = false;
					try
					{
						if (this.builder != null && column is SqlFormulaColumn)
						{
							this.formulas.Add(this.builder.BuildExpr(column));
							added = true;
						}
					}
					catch (System.Exception)
					{
					}
					if (!added)
					{ 
						this.formulas.Add(null); 
					}
				}
			}

			/// <summary>
			/// A clause expression matches when it is a formula whose built SQL text is exactly
			/// equal (ordinal String.Equals) to a captured formula; null or empty entries never
			/// match. Any failure while building the text counts as no match.
			/// </summary>
			public bool MatchesFormula(SqlExpression expr, SqlExpression parent)
			{
				if (builder == null || !(expr is SqlFormulaColumn))
				{ 
					return false; 
				}
				string colStr;
				try { colStr = builder.BuildExpr(expr); } catch (System.Exception) { return false; }
				for (int i = 0; i < this.aliasedColumns.Size(); i++)
				{
					string formula = this.formulas.yG(i);
					if (!StringUtil.IsNullOrEmpty(formula) && colStr.Equals(formula))
					{ 
						return true; 
					}
				}
				return false;
			}

			/// <summary>
			/// Replaces a matching formula with a column reference to the first aliased select
			/// column with the same text, e.g. "SELECT SUM(x) AS s ... GROUP BY SUM(x)" gives
			/// "GROUP BY s". On no match or any failure the same object is returned, so the caller
			/// keeps the entry.
			/// </summary>
			public SqlExpression ReplaceWithColumn(SqlExpression expr, SqlExpression parent)
			{
				if (builder == null || !(expr is SqlFormulaColumn))
				{ 
					return expr; 
				}
				string colStr;
				try { colStr = builder.BuildExpr(expr); } catch (System.Exception) { return expr; }
				for (int i = 0; i < this.aliasedColumns.Size(); i++)
				{
					SqlColumn column = this.aliasedColumns.Get(i);
					string formula = this.formulas.yG(i);
					if (!StringUtil.IsNullOrEmpty(formula) && colStr.Equals(formula))
					{ 
						return new SqlGeneralColumn(column.GetAlias()); 
					}
				}
				return expr;
			}
		}
	}

	/// <summary>
	/// Rewrite a CASE column whose condition is "x IN (...) OR y IS NULL", compared
	/// with NOT EQUAL to its result value, as "x NOT IN (...) AND y IS NOT NULL".
	/// </summary>
	internal sealed class CaseConditionRewriter : SqlModifier
	{
		/// <summary>
		/// Every condition node is passed to RewriteNode.
		/// </summary>
		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			return RewriteNode(node);
		}

		/// <summary>
		/// A logical condition is always rebuilt from its recursively rewritten sides, even when
		/// neither side changed. A criterion is rewritten only when it compares a CASE formula with
		/// NOT EQUAL to the same value that CASE parameter 2 holds, and CASE parameter 1 is an OR
		/// of an IN test and an IS test against a null value. For example, a CASE whose condition
		/// is "x IN (1,2) OR y IS NULL" and whose parameter 2 is 'Z', tested as "&lt;&gt; 'Z'",
		/// becomes "x NOT IN (1,2) AND y IS NOT NULL".
		/// </summary>
		private static SqlConditionNode RewriteNode(SqlConditionNode node)
		{
			if (node is SqlCondition)
			{
				SqlCondition c = (SqlCondition) node;
				SqlExpression left = c.GetLeft();
				SqlExpression right = c.GetRight();
				if (left is SqlConditionNode)
				{
					left = RewriteNode((SqlConditionNode)left);
				}
				if (right is SqlConditionNode)
				{
					right = RewriteNode((SqlConditionNode)right);
				}
				return new SqlCondition(left, c.GetLogicOp(), right);
			}
			if (node is SqlCriteria)
			{
				SqlCriteria crit = (SqlCriteria) node;
				if (crit.GetLeft() is SqlFormulaColumn && crit.GetRight() is SqlValueExpression)
				{
					SqlFormulaColumn frm = (SqlFormulaColumn) crit.GetLeft();
					// The compared value and the CASE result are compared as strings with ordinal
					// equality.
					string val = crit.GetRight().Evaluate().GetValueAsString("");
					if (frm.GetColumnName().Equals("CASE"))
					{
						SqlCollection<SqlExpression> elements = frm.GetParameters();
						if (elements.Get(1) is SqlCondition && elements.Get(2) is SqlValueExpression)
						{
							SqlCondition casec = (SqlCondition) elements.Get(1);
							if (casec.GetLeft() is SqlCriteria && casec.GetRight() is SqlCriteria)
							{
								SqlCriteria caone = (SqlCriteria) casec.GetLeft();
								SqlCriteria catwo = (SqlCriteria) casec.GetRight();
								if (casec.GetLogicOp() == SqlLogicalOperator.Or && caone.GetOperator() == ComparisonType.IN && catwo.GetOperator() == ComparisonType.IS && catwo.GetRight().Evaluate().IsNull())
								{
									string newval = elements.Get(2).Evaluate().GetValueAsString("");
									// Any operator other than NOT EQUAL, or a different value,
									// leaves the criterion unchanged.
									if (crit.GetOperator() == ComparisonType.NOT_EQUAL && newval.Equals(val))
									{
										SqlCriteria s1 = new SqlCriteria(caone.GetLeft(), ComparisonType.NOT_IN, caone.GetRight());
										SqlCriteria s2 = new SqlCriteria(catwo.GetLeft(), ComparisonType.IS_NOT, catwo.GetRight());
										return new SqlCondition(s1, SqlLogicalOperator.And, s2);
									}
								}
							}
						}
					}
				}
			}
			return node;
		}
	}

	/// <summary>
	/// Convert criterias that can have multiple matching
	/// values using OR to use IN operator.
	/// 
	/// e.g.:
	///     c1 = 'a' OR c1 = 'b' => c1 IN ('a', 'b')
	///     c1 = 'a' OR c1 IN ('b', 'c') => c1 IN ('a', 'b', 'c');
	/// </summary>
	internal sealed class OrConditionCombiner : SqlModifier
	{
		/// <summary>
		/// The base visit runs first, and only its result is inspected for combining.
		/// </summary>
		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			SqlConditionNode con = base.Visit(node);
			if (con is SqlCondition)
			{
				SqlCondition sqlCondition = (SqlCondition) con;
				SqlExpression left = sqlCondition.GetLeft();
				SqlExpression right = sqlCondition.GetRight();
				if (sqlCondition.GetLogicOp() == SqlLogicalOperator.Or)
				{
					// TryCombine expects the single criterion on its left, so the sides are tried
					// in both orders; "c1 IN (...) OR c1 = 'a'" only matches with the sides
					// swapped.
					SqlConditionNode convertedLeftRight = TryCombine(sqlCondition, left, right);
					if (!(convertedLeftRight is null))
					{
						return convertedLeftRight;
					}
					else
					{
						SqlConditionNode convertedRightLeft = TryCombine(sqlCondition, right, left);
						if (!(convertedRightLeft is null))
						{
							return convertedRightLeft;
						}
					}
				}
			}
			return con;
		}

		/// <summary>
		/// Returns null when no combination applies. The first three cases merge two criteria on
		/// the same column; the last one handles a single criterion beside a nested OR, which is
		/// searched for a criterion on the same column.
		/// </summary>
		private SqlConditionNode TryCombine(SqlCondition sqlCondition, SqlExpression left, SqlExpression right)
		{
			if (IsColumnCriteria(left, ComparisonType.EQUAL) && IsColumnCriteria(right, ComparisonType.EQUAL) && SameColumn((SqlCriteria) left, (SqlCriteria) right))
			{
				return CombineEquals((SqlCriteria) left, (SqlCriteria) right);
			}
			else if (IsColumnCriteria(left, ComparisonType.EQUAL) && IsColumnCriteria(right, ComparisonType.IN) && SameColumn((SqlCriteria) left, (SqlCriteria) right))
			{
				return CombineEqualsWithIn((SqlCriteria) left, (SqlCriteria) right);
			}
			else if (IsColumnCriteria(left, ComparisonType.IN) && IsColumnCriteria(right, ComparisonType.IN) && SameColumn((SqlCriteria) left, (SqlCriteria) right))
			{
				return CombineIns((SqlCriteria) left, (SqlCriteria) right);
			}
			else if (IsColumnCriteria(left, ComparisonType.EQUAL) || IsColumnCriteria(left, ComparisonType.IN))
			{
				if (right is SqlCondition && ((SqlCondition) right).GetLogicOp() == SqlLogicalOperator.Or)
				{
					return CombineWithOrCondition(sqlCondition,(SqlCondition) right, (SqlCriteria) left);
				}
			}
			return null;
		}

		/// <summary>
		/// Finds a same-column criterion inside the nested OR, merges it with crit, and returns the
		/// nested OR without that criterion, OR-ed with the merged one. For "a = 1 OR (b = 2 OR a =
		/// 3)" this gives "b = 2 OR a IN (1, 3)". Returns null when no criterion in the nested OR
		/// matches.
		/// </summary>
		private SqlConditionNode CombineWithOrCondition(SqlCondition cond, SqlCondition orCond, SqlCriteria crit)
		{
			SqlCriteria matchingCrit = FindMatchingCriteria(crit, orCond);

			if (!(matchingCrit is null))
			{
				SqlConditionNode newCriteria = null;
				if (matchingCrit.GetOperator() == ComparisonType.EQUAL)
				{
					if (crit.GetOperator() == ComparisonType.EQUAL)
					{
						newCriteria = CombineEquals(crit, matchingCrit);
					}
					else if (crit.GetOperator() == ComparisonType.IN)
					{
						// CombineEqualsWithIn takes the equality first and the IN second, hence
						// the swapped arguments here.
						newCriteria = CombineEqualsWithIn(matchingCrit, crit);
					}
				}
				else if (matchingCrit.GetOperator() == ComparisonType.IN)
				{
					if (crit.GetOperator() == ComparisonType.EQUAL)
					{
						newCriteria = CombineEqualsWithIn(crit, matchingCrit);
					}
					else if (crit.GetOperator() == ComparisonType.IN)
					{
						newCriteria = CombineIns(crit, matchingCrit);
					}
				}

				if (!(newCriteria is null))
				{
					return new SqlCondition(RemoveCriteria(orCond, matchingCrit), cond.GetLogicOp(), newCriteria);
				}
			}
			return null;
		}

		/// <summary>
		/// The condition is attached to a throwaway parsed "SELECT * FROM T" statement so that
		/// CriteriaReplacer, which works on a parser, can run over it; the reduced condition is
		/// then read back from that statement. Any failure is rethrown wrapped in
		/// TimeParseException.
		/// </summary>
		private SqlExpression RemoveCriteria(SqlCondition cond, SqlCriteria crit)
		{
			SqlParser parser;
			parser = SqlParser.Parse("SELECT * FROM T");
			parser.GetStatement().AddCondition(cond);

			try
			{
				new CriteriaReplacer(crit).Modify(parser);
			}
			catch (System.Exception exc)
			{
				throw new TimeParseException(exc);
			}

			return parser.GetStatement().GetCriteria();
		}

		/// <summary>
		/// Checks the direct left and right children first, then descends only into nested OR
		/// conditions, left before right. Returns null when no equality or IN criterion on the same
		/// column is found.
		/// </summary>
		private SqlCriteria FindMatchingCriteria(SqlCriteria crit, SqlCondition cond)
		{
			if (IsColumnCriteria(cond.GetLeft(), ComparisonType.EQUAL) || IsColumnCriteria(cond.GetLeft(), ComparisonType.IN))
			{
				if (SameColumn(crit, (SqlCriteria) cond.GetLeft()))
				{
					return (SqlCriteria) cond.GetLeft();
				}
			}
			if (IsColumnCriteria(cond.GetRight(), ComparisonType.EQUAL) || IsColumnCriteria(cond.GetRight(), ComparisonType.IN))
			{
				if (SameColumn(crit, (SqlCriteria) cond.GetRight()))
				{
					return (SqlCriteria) cond.GetRight();
				}
			}

			SqlCriteria matchingCrit = null;
			if (cond.GetLeft() is SqlCondition && ((SqlCondition) cond.GetLeft()).GetLogicOp() == SqlLogicalOperator.Or)
			{
				matchingCrit = FindMatchingCriteria(crit,(SqlCondition) cond.GetLeft());
			}

			if (matchingCrit is null && cond.GetRight() is SqlCondition && ((SqlCondition) cond.GetRight()).GetLogicOp() == SqlLogicalOperator.Or)
			{
				matchingCrit = FindMatchingCriteria(crit, (SqlCondition) cond.GetRight());
			}
			return matchingCrit;
		}

		/// <summary>
		/// Compares only the column names, using StringUtil.Iq; both criteria must already have a
		/// SqlGeneralColumn on the left, as IsColumnCriteria ensures.
		/// </summary>
		private static bool SameColumn(SqlCriteria first, SqlCriteria second)
		{
			return StringUtil.Iq(((SqlGeneralColumn) first.GetLeft()).GetColumnName(), ((SqlGeneralColumn) second.GetLeft()).GetColumnName());
		}

		/// <summary>
		/// True only for a criterion with the given operator, a plain column on the left, and a
		/// single value or a value list on the right.
		/// </summary>
		private static bool IsColumnCriteria(SqlExpression expr, ComparisonType comptype)
		{
			return expr is SqlCriteria && ((SqlCriteria) expr).GetOperator() == comptype && ((SqlCriteria) expr).GetLeft() is SqlGeneralColumn && (((SqlCriteria) expr).GetRight() is SqlValueExpression || ((SqlCriteria) expr).GetRight() is SqlExpressionList);
		}

		/// <summary>
		/// Both right sides must be single values; the result lists them in argument order, e.g. "a
		/// = 1" and "a = 2" give "a IN (1, 2)".
		/// </summary>
		private static SqlConditionNode CombineEquals(SqlCriteria first, SqlCriteria second)
		{
			SqlValueExpression val1 = (SqlValueExpression) first.GetRight();
			SqlValueExpression val2 = (SqlValueExpression) second.GetRight();
			return new SqlCriteria(first.GetLeft(), ComparisonType.IN, new SqlExpressionList(new SqlExpression[] { val1, val2 }));
		}

		/// <summary>
		/// Appends the equality's value after the existing IN values: "a = 3" with "a IN (1, 2)"
		/// gives "a IN (1, 2, 3)".
		/// </summary>
		private static SqlConditionNode CombineEqualsWithIn(SqlCriteria first, SqlCriteria second)
		{
			SqlExpression[] vals = ((SqlExpressionList) second.GetRight()).GetExprList();
			SqlExpression[] newVals = new SqlExpression[vals.Length + 1];
			for (int i = 0; i < vals.Length; i++)
			{
				newVals[i] = vals[i];
			}
			newVals[newVals.Length - 1] = first.GetRight();
			return new SqlCriteria(second.GetLeft(), ComparisonType.IN, new SqlExpressionList(newVals));
		}

		/// <summary>
		/// Concatenates both lists in order without removing repeats, so "a IN (1, 2)" and "a IN
		/// (2, 3)" give "a IN (1, 2, 2, 3)".
		/// </summary>
		private static SqlConditionNode CombineIns(SqlCriteria first, SqlCriteria second)
		{
			SqlExpression[] vals1 = ((SqlExpressionList) first.GetRight()).GetExprList();
			SqlExpression[] vals2 = ((SqlExpressionList) second.GetRight()).GetExprList();
			SqlExpression[] vals = new SqlExpression[vals1.Length + vals2.Length];

			for (int i = 0; i < vals1.Length + vals2.Length; i++)
			{
				if (i < vals1.Length)
				{
					vals[i] = vals1[i];
				}
				else
				{
					vals[i] = vals2[i - vals1.Length];
				}
			}
			return new SqlCriteria(first.GetLeft(), ComparisonType.IN, new SqlExpressionList(vals));
		}

		/// <summary>
		/// Matches by reference, so only the exact criterion object found earlier is removed, never
		/// an equal-looking one. The OR node that directly holds it is replaced by its other side,
		/// which is cast to SqlConditionNode.
		/// </summary>
		internal sealed class CriteriaReplacer : SqlModifier
		{
			private readonly SqlCriteria criteria;

			public CriteriaReplacer(SqlCriteria crit)
			{
				this.criteria = crit;
			}

			protected override SqlConditionNode Visit(SqlConditionNode node)
			{
				if (node is SqlCondition)
				{
					SqlCondition cond = (SqlCondition) node;
					SqlExpression left = cond.GetLeft();
					SqlExpression right = cond.GetRight();
					if (left is SqlCriteria && ReferenceEquals(left, criteria))
					{
						return (SqlConditionNode) right;
					}
					if (right is SqlCriteria && ReferenceEquals(right, criteria))
					{
						return (SqlConditionNode) left;
					}
				}
				return base.Visit(node);
			}
		}
	}

	/// <summary>
	/// Rewrite RIGHT JOINs as LEFT JOINs with the joined tables swapped.
	/// </summary>
	internal sealed class RightJoinExpander : NormalizationStage
	{
		/// <summary>
		/// Rewrites RIGHT JOINs in a select's FROM tables in place.
		/// </summary>
		public RightJoinExpander(NormalizationStage factory, IList<System.Exception> errors) : base(factory, errors)
		{
		}
		
		public override void ExecuteStatement(SqlStatement stmt, IDataMetadata metadata)
		{
			if (!(stmt is SqlQueryStatement))
			{
				return;
			}
			if (stmt is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement) stmt).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement) stmt).GetRight(), metadata);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement) stmt;
			TableAliasVisitor resolver = new TableAliasVisitor(this, Errors, metadata);
			stmt.Accept(resolver);
			SqlCollection<SqlTable> ts = select.GetTables();
			bool changed = false;
			// Only table entries containing a RIGHT JOIN somewhere are flattened and converted;
			// other entries are left as they are.
			for (int i = 0; i < ts.Size(); i++)
			{
				SqlTable t = ts.Get(i);
				if (HasRightJoin(t))
				{
					changed = true;
					SqlTable newTable = ConvertRightJoins(Flatten(t));
					ts.Set(i, newTable);
				}
			}
			// The table list is written back only when some entry was rebuilt.
			if (changed)
			{
				select.SetTables(ts);
			}
		}

		/// <summary>
		/// Walks the join chain, in which each joined table carries the next join, and builds the
		/// result step by step. The accumulated base is wrapped in a new SqlTable once it already
		/// has a join, and each joined table is copied with a null join before CriteriaChecks.p is
		/// given the join's type, outer flag, each flag and condition. A table without a join is
		/// returned as it is.
		/// </summary>
		private static SqlTable Flatten(SqlTable t)
		{
			if (t is null || t.GetJoin() is null)
			{
				return t;
			}
			SqlTable baseT;
			if (t.IsNestedJoinTable())
			{
				baseT = t.GetNestedJoin();
			}
			else if (t.IsNestedQueryTable())
			{
				baseT = new SqlTable(t.GetQuery(), t.GetAlias());
			}
			else
			{
				baseT = new SqlTable(t.GetCatalog(), t.GetSchema(), t.GetName(), t.GetAlias());
			}
			SqlJoin j = t.GetJoin();
			do
			{
				SqlTable nextT = j.GetTable();
				SqlTable j2 = new SqlTable(nextT.GetCatalog(), nextT.GetSchema(), nextT.GetName(), nextT.GetAlias(), null, nextT.GetNestedJoin(), nextT.GetQuery(), nextT.GetTableValueFunction(), nextT.GetCrossApply(), nextT.GetPivot());
				if (baseT.HasJoin())
				{
					baseT = new SqlTable(null, baseT);
				}
				baseT = CriteriaChecks.p(baseT, j2, j.GetJoinType(), j.HasOuter(), j.IsEach(), j.GetCondition());
				j = nextT.GetJoin();
			} while (j != null);
			return baseT;
		}

		/// <summary>
		/// A table without a join reports false even if it is a nested join table. Otherwise the
		/// nested join is searched first, then the table's own join type, then the joined table,
		/// which carries the rest of the chain.
		/// </summary>
		private static bool HasRightJoin(SqlTable t)
		{
			bool hasInner = false;
			if (!(t is null) && t.HasJoin())
			{
				if (t.IsNestedJoinTable())
				{
					hasInner = HasRightJoin(t.GetNestedJoin());
				}
				if (!hasInner && t.HasJoin())
				{
					SqlJoin j = t.GetJoin();
					if (JoinType.RIGHT.Equals(j.GetJoinType()))
					{
						hasInner = true;
					}
					else
					{
						hasInner = HasRightJoin(j.GetTable());
					}
				}
			}
			return hasInner;
		}

		/// <summary>
		/// Converts RIGHT JOINs inside a nested join first and rebuilds the table only when that
		/// returns a different object. If the table's own join is RIGHT, the two sides swap under a
		/// LEFT join with the same condition, each and outer flags: "A RIGHT JOIN B ON c" becomes
		/// "B LEFT JOIN A ON c".
		/// </summary>
		private static SqlTable ConvertRightJoins(SqlTable t)
		{
			if (t is null || !t.HasJoin() && !t.IsNestedJoinTable())
			{
				return t;
			}
			if (t.IsNestedJoinTable())
			{
				SqlTable o = t.GetNestedJoin();
				SqlTable r = ConvertRightJoins(o);
				if (!ReferenceEquals(o, r))
				{
					t = new SqlTable(t.GetCatalog(), t.GetSchema(), t.GetName(), t.GetAlias(), t.GetJoin(), r, t.GetQuery(), t.GetTableValueFunction(), t.GetCrossApply(), t.GetPivot());
				}
			}
			if (!(t.GetJoin() is null))
			{
				SqlJoin j = t.GetJoin();
				if (JoinType.RIGHT.Equals(j.GetJoinType()))
				{
					SqlTable r = j.GetTable();
					if (r.IsNestedJoinTable())
					{
						r = ConvertRightJoins(r);
					}
					SqlTable r2 = r;
					// The old left side becomes the joined table, rebuilt according to its kind:
					// nested join, nested query, table-valued function, or plain table copied
					// without its join.
					if (t.IsNestedJoinTable())
					{
						SqlTable nj = t.GetNestedJoin();
						r = new SqlTable(null, nj);
					}
					else if (t.IsNestedQueryTable())
					{
						r = new SqlTable(t.GetQuery(), t.GetName(), t.GetAlias());
					}
					else if (t.IsFunctionValueTable())
					{
						r = new SqlTable(t.GetTableValueFunction());
					}
					else
					{
						r = new SqlTable(t.GetCatalog(), t.GetSchema(), t.GetName(), t.GetAlias(), null, t.GetNestedJoin(), t.GetQuery(), t.GetTableValueFunction(), t.GetCrossApply(), t.GetPivot());
					}
					j = new SqlJoin(JoinType.LEFT, r, j.GetCondition(), j.IsEach(), j.HasOuter());
					// The former right table becomes the base, keeping its own properties but
					// taking the new LEFT join in place of any join it had.
					t = new SqlTable(r2.GetCatalog(), r2.GetSchema(), r2.GetName(), r2.GetAlias(), j, r2.GetNestedJoin(), r2.GetQuery(), r2.GetTableValueFunction(), r2.GetCrossApply(), r2.GetPivot());
				}
			}
			return t;
		}
	}
}
