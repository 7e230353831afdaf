/*
 * Rewrites parsed SQL trees as a SqlModifier visitor. Column visits rename scalar functions
 * written with the "fn " prefix. Condition visits turn comparisons against date literals into
 * plain datetime bounds. For each SqlCriteria, Visit first applies RewriteTimeCasts when a context
 * option is on, then always RewriteCriteria. RewriteCriteria asks LiteralRegistry.FindLiteral
 * whether either side is a literal and, if so, reads that literal's StartValue and EndValue. The
 * two values are used as a start-inclusive, end-exclusive range. Context is read by both visits
 * and must be set with SetContext before a tree is visited, because the column visit dereferences
 * it without a null check.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ComparisonRewriter : SqlModifier
	{
		/// <summary>
		/// Source of options and naming rules, also passed on to FindLiteral; it stays null until
		/// SetContext is called.
		/// </summary>
		protected internal IDataContext Context;

		public void SetContext(IDataContext c)
		{
			Context = c;
		}

		/// <summary>
		/// Runs only when AllowScalarFunctions is on (default true) and the column is a scalar
		/// function. A name with the "fn " prefix loses the prefix, and four names are also swapped
		/// for another name. Any other stripped name is kept, so "fn ABS" is rebuilt as "ABS". A
		/// name without the prefix leaves text empty, and the column is passed on untouched. The
		/// rebuilt column keeps the alias, the parameters and the over clause.
		/// </summary>
		protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn c)
		{
			if (Context.GetBoolOptionFor(DbOptions.AllowScalarFunctions, true) && c is SqlFormulaColumn && ((SqlFormulaColumn)c).IsScalarFunction())
			{
				string columnName = c.GetColumnName();
				string text = "";
				SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)c).GetParameters();
				if (columnName.StartsWith("fn "))
				{
					text = StringHelper.Substring(columnName, "fn ".Length, columnName.Length);
					if (StringUtil2.EqualsIgnoreCase("UCASE", text))
					{
						text = "UPPER";
					}
					else if (StringUtil2.EqualsIgnoreCase("LCASE", text))
					{
						text = "LOWER";
					}
					else if (StringUtil2.EqualsIgnoreCase("TIMESTAMPADD", text))
					{
						text = "DATEADD";
						// The first argument's SQL_TSI_ interval keyword is mapped to a plain unit
						// name, e.g. SQL_TSI_DAY becomes "day".
						NormalizeIntervalNames(parameters);
					}
					else if (StringUtil2.EqualsIgnoreCase("TIMESTAMPDIFF", text))
					{
						text = "DATEDIFF";
						NormalizeIntervalNames(parameters);
					}
				}
				if (!StringUtil2.IsNullOrEmpty(text))
				{
					c = new SqlFormulaColumn(text, c.GetAlias(), parameters, ((SqlFormulaColumn)c).GetOverClause());
				}
			}
			return base.Visit(c);
		}

		/// <summary>
		/// Only SqlCriteria nodes are rewritten; other condition nodes go straight to base.Visit.
		/// The time-cast rewrite runs first, so RewriteCriteria works on its result. That rewrite
		/// is gated by a boolean option that defaults to false, and it is skipped entirely when
		/// Context is null.
		/// </summary>
		protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode c)
		{
			if (c is SqlCriteria)
			{
				if (Context != null && Context.GetBoolOption("EnablePowerBICriteriaModifier", false))
				{
					c = RewriteTimeCasts((SqlCriteria)c);
				}
				c = RewriteCriteria((SqlCriteria)c);
			}
			return base.Visit(c);
		}

		/// <summary>
		/// Replaces a date-literal side of "&lt;", "&gt;" or "=" with bounds taken from its
		/// DateLiteral. Any other operator, or a comparison with no literal found, returns c
		/// unchanged. Each literal stands for the range from StartValue up to, but not including,
		/// EndValue.
		/// </summary>
		protected internal virtual EvdeFen.Sql.SqlConditionNode RewriteCriteria(SqlCriteria c)
		{
			EvdeFen.Sql.ComparisonType @operator = c.GetOperator();
			SqlExpression left = c.GetLeft();
			SqlExpression right = c.GetRight();
			SqlExpression sqlExpression = null;
			SqlExpression sqlExpression2 = null;
			bool flag = false;
			bool flag2 = false;
			EvdeFen.Sql.SqlConditionNode result = null;
			// For "<", a literal on the left becomes its EndValue with "<=", so L_TODAY < x reads
			// End <= x. A literal on the right becomes its StartValue and keeps "<", so x <
			// L_TODAY reads x < Start. With literals on both sides the result is End <= Start.
			if (@operator == EvdeFen.Sql.ComparisonType.SMALLER)
			{
				if (left is SqlFormulaColumn)
				{
					DateLiteral literal = LiteralRegistry.FindLiteral((SqlFormulaColumn)left, Context);
					if (literal != null)
					{
						sqlExpression = literal.EndValue();
						flag = true;
					}
				}
				if (right is SqlFormulaColumn)
				{
					DateLiteral literal2 = LiteralRegistry.FindLiteral((SqlFormulaColumn)right, Context);
					if (literal2 != null)
					{
						sqlExpression2 = literal2.StartValue();
						flag2 = true;
					}
				}
				if (flag && !flag2)
				{
					result = new SqlCriteria(sqlExpression, EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, c.GetCustomOp(), right, c.GetEscape());
				}
				else if (!flag && flag2)
				{
					result = new SqlCriteria(left, @operator, c.GetCustomOp(), sqlExpression2, c.GetEscape());
				}
				else if (flag && flag2)
				{
					result = new SqlCriteria(sqlExpression, EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, c.GetCustomOp(), sqlExpression2, c.GetEscape());
				}
			}
			else if (@operator == EvdeFen.Sql.ComparisonType.BIGGER)
			{
				// For ">", a left literal becomes its StartValue and keeps ">", so L_X > x reads
				// Start > x. A right literal becomes its EndValue with ">=", so x > L_X reads x >=
				// End. With literals on both sides the result is Start >= End.
				if (left is SqlFormulaColumn)
				{
					DateLiteral literal3 = LiteralRegistry.FindLiteral((SqlFormulaColumn)left, Context);
					if (literal3 != null)
					{
						sqlExpression = literal3.StartValue();
						flag = true;
					}
				}
				if (right is SqlFormulaColumn)
				{
					DateLiteral literal4 = LiteralRegistry.FindLiteral((SqlFormulaColumn)right, Context);
					if (literal4 != null)
					{
						sqlExpression2 = literal4.EndValue();
						flag2 = true;
					}
				}
				if (flag && !flag2)
				{
					result = new SqlCriteria(sqlExpression, @operator, c.GetCustomOp(), right, c.GetEscape());
				}
				else if (!flag && flag2)
				{
					result = new SqlCriteria(left, EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, c.GetCustomOp(), sqlExpression2, c.GetEscape());
				}
				else if (flag && flag2)
				{
					result = new SqlCriteria(sqlExpression, EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, c.GetCustomOp(), sqlExpression2, c.GetEscape());
				}
			}
			else if (@operator == EvdeFen.Sql.ComparisonType.EQUAL)
			{
				// For "=", a literal on either side loads both of its bounds, and the other
				// operand is tested against that range. So x = L_THIS_MONTH becomes x >= Start AND
				// x < End. Two literals in one comparison throw.
				if (left is SqlFormulaColumn)
				{
					DateLiteral literal5 = LiteralRegistry.FindLiteral((SqlFormulaColumn)left, Context);
					if (literal5 != null)
					{
						sqlExpression = literal5.StartValue();
						sqlExpression2 = literal5.EndValue();
						flag = true;
					}
				}
				if (right is SqlFormulaColumn)
				{
					DateLiteral literal6 = LiteralRegistry.FindLiteral((SqlFormulaColumn)right, Context);
					if (literal6 != null)
					{
						sqlExpression = literal6.StartValue();
						sqlExpression2 = literal6.EndValue();
						flag2 = true;
					}
				}
				if (flag && !flag2)
				{
					// The literal is on the left, so the range test is built around right.
					SqlCriteria left2 = new SqlCriteria(right, EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, c.GetCustomOp(), sqlExpression, c.GetEscape());
					SqlCriteria right2 = new SqlCriteria(right, EvdeFen.Sql.ComparisonType.SMALLER, c.GetCustomOp(), sqlExpression2, c.GetEscape());
					result = new SqlCondition(left2, EvdeFen.Sql.SqlLogicalOperator.And, right2);
				}
				else if (!flag && flag2)
				{
					SqlCriteria left3 = new SqlCriteria(left, EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, c.GetCustomOp(), sqlExpression, c.GetEscape());
					SqlCriteria right3 = new SqlCriteria(left, EvdeFen.Sql.ComparisonType.SMALLER, c.GetCustomOp(), sqlExpression2, c.GetEscape());
					result = new SqlCondition(left3, EvdeFen.Sql.SqlLogicalOperator.And, right3);
				}
				else if (flag && flag2)
				{
					throw new Exception(ErrorFactory.GetMessage("Equals is not supported in date literals.", Array.Empty<object>()));
				}
			}
			if (result == null)
			{
				return c;
			}
			return result;
		}

		/// <summary>
		/// Returns a new, unconfigured instance of c's runtime type, so a subclass stays a
		/// subclass. Activator needs a public parameterless constructor on that type, and the new
		/// instance has no Context until SetContext is called. A null argument gives null.
		/// </summary>
		public static ComparisonRewriter CreateFresh(ComparisonRewriter c)
		{
			if (c == null)
			{
				return null;
			}
			return (ComparisonRewriter)Activator.CreateInstance(c.GetType());
		}

		/// <summary>
		/// Applies only when the left side is a CAST with at least two parameters whose first cast
		/// argument code is 6; that CAST is dropped and its inner expression is compared directly.
		/// Each right-hand value must have text starting with the fixed date prefix. It becomes
		/// CAST(rest, "TIME"), where rest is whatever follows the 11-character prefix. If a value
		/// or any list element lacks the prefix, c is returned unchanged. The operator, custom op
		/// and escape are kept.
		/// </summary>
		private static EvdeFen.Sql.SqlCriteria RewriteTimeCasts(EvdeFen.Sql.SqlCriteria c)
		{
			EvdeFen.Sql.SqlExpression left = c.GetLeft();
			EvdeFen.Sql.SqlExpression right = c.GetRight();
			if (left is EvdeFen.Sql.SqlFormulaColumn && StringUtil2.EqualsIgnoreCase("CAST", ((EvdeFen.Sql.SqlFormulaColumn)left).GetColumnName()) && ((right is EvdeFen.Sql.SqlValueExpression) || right is EvdeFen.Sql.SqlExpressionList))
			{
				EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)left;
				if (sqlFormulaColumn.GetParameters().Size() >= 2 && CastFunction.GetCastArguments(sqlFormulaColumn)[0] == 6)
				{
					left = sqlFormulaColumn.GetParameters().Get(0);
					if (right is EvdeFen.Sql.SqlValueExpression && ((EvdeFen.Sql.SqlValueExpression)right).GetParameterValueAsString().StartsWith("1899-12-30 "))
					{
						SqlCollection<SqlExpression> sqlCollection = new SqlCollection<SqlExpression>();
						sqlCollection.Add(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, ((EvdeFen.Sql.SqlValueExpression)right).GetParameterValueAsString().Substring(11)));
						sqlCollection.Add(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, "TIME"));
						right = new SqlFormulaColumn("CAST", sqlCollection);
					}
					else if (right is SqlExpressionList)
					{
						EvdeFen.Sql.SqlExpressionList sqlExpressionList = (EvdeFen.Sql.SqlExpressionList)right;
						// Results go into a fresh array, and returning c at the first non-matching
						// element discards that array, so a list is converted all or nothing.
						EvdeFen.Sql.SqlExpression[] array = new EvdeFen.Sql.SqlExpression[sqlExpressionList.GetExprList().Length];
						for (int i = 0; i < sqlExpressionList.GetExprList().Length; i++)
						{
							EvdeFen.Sql.SqlExpression sqlExpression = sqlExpressionList.GetExprList()[i];
							if (sqlExpression is EvdeFen.Sql.SqlValueExpression && ((EvdeFen.Sql.SqlValueExpression)sqlExpression).GetParameterValueAsString().StartsWith("1899-12-30 "))
							{
								SqlCollection<SqlExpression> sqlCollection2 = new SqlCollection<SqlExpression>();
								sqlCollection2.Add(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, ((EvdeFen.Sql.SqlValueExpression)sqlExpression).GetParameterValueAsString().Substring(11)));
								sqlCollection2.Add(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, "TIME"));
								array[i] = new SqlFormulaColumn("CAST", sqlCollection2);
							}
							else
							{
								return c;
							}
						}
						right = new SqlExpressionList(array);
					}
					else
					{
						return c;
					}
					c = new SqlCriteria(left, c.GetOperator(), c.GetCustomOp(), right, c.GetEscape());
				}
			}
			return c;
		}

		/// <summary>
		/// Replaces a SQL_TSI_ keyword in the first parameter with a STRING value naming the unit
		/// in lower case, e.g. SQL_TSI_FRAC_SECOND becomes "millisecond". A null or empty
		/// collection, a non-literal first parameter and an unrecognized keyword are all left as
		/// they are. The change is written into c through Set.
		/// </summary>
		private void NormalizeIntervalNames(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> c)
		{
			if (c != null && c.Size() > 0 && c.Get(0) is EvdeFen.Sql.SqlLiteralExpression)
			{
				string literalValue = ((EvdeFen.Sql.SqlLiteralExpression)c.Get(0)).GetLiteralValue();
				string text = "";
				if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_FRAC_SECOND"))
				{
					text = "millisecond";
				}
				else if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_SECOND"))
				{
					text = "second";
				}
				else if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_MINUTE"))
				{
					text = "minute";
				}
				else if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_HOUR"))
				{
					text = "hour";
				}
				else if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_DAY"))
				{
					text = "day";
				}
				else if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_WEEK"))
				{
					text = "week";
				}
				else if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_MONTH"))
				{
					text = "month";
				}
				else if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_QUARTER"))
				{
					text = "quarter";
				}
				else if (StringUtil2.EqualsIgnoreCase(literalValue, "SQL_TSI_YEAR"))
				{
					text = "year";
				}
				if (!StringUtil2.IsNullOrEmpty(text))
				{
					c.Set(0, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, text));
				}
			}
		}
	}
}
