/*
 * Rewrites WHERE criteria that compare a column of type code 5 with a literal or parameter. It
 * turns "<=" into "<" and ">" into ">=", against a value rebuilt from the compared date after
 * r(1). Column metadata comes from the session's statement plan, which is loaded on the first
 * qualifying criteria and reused for later nodes. Every node, changed or not, still passes to the
 * base visitor.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class DateBoundaryRewriter: SqlModifier
	{
		private IDataSession session;

		/// <summary>
		/// Stays null until first needed and is keyed by lower-case table name.
		/// </summary>
		private VariableDictionary<string, ColumnInfoCollection> columnsByTable;

		public DateBoundaryRewriter(IDataSession session)
		{
			this.session = session;
			columnsByTable = null;
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCriteria)
			{
				SqlCriteria sqlCriteria = (SqlCriteria)node;
				SqlExpression left = sqlCriteria.GetLeft();
				SqlExpression right = sqlCriteria.GetRight();
				if (left is SqlGeneralColumn && right is SqlValueExpression)
				{
					SqlColumn sqlColumn = (SqlColumn)left;
					if (columnsByTable == null)
					{
						columnsByTable = session.GetStatementPlan(_statement);
					}
					// A column with no table qualifier is resolved with a null alias.
					SqlTable resolvedTable = _statement.GetResolvedTable((sqlColumn.GetTable() == null) ? null : sqlColumn.GetTable().GetAlias());
					ColumnInfoCollection columns = columnsByTable.N(resolvedTable.GetName().ToLower());
					// Only columns found in the plan with type code 5 are rewritten; other columns
					// and tables not in the plan pass through.
					if (columns != null && columns.IndexOfColumn(sqlColumn.GetColumnName(), sqlColumn.GetAlias()) != -1 && columns.GetColumnByName(sqlColumn.GetColumnName()).GetDataType() == 5)
					{
						SqlValueExpression sqlValueExpression = (SqlValueExpression)right;
						ComparisonType @operator = sqlCriteria.GetOperator();
						// Only these two operators change; "<", ">=" and "=" are left alone.
						if (@operator == ComparisonType.SMALLER_EQUAL || @operator == ComparisonType.BIGGER)
						{
							SqlValueExpression sqlValueExpression2 = null;
							int parameterDataType = sqlValueExpression.GetParameterDataType();
							// A type code 16 value is parsed from its string form and replaced by
							// a string literal. Codes 5 and 6 keep the parameter name and type and
							// get a new SqlValue.
							if (parameterDataType == 16)
							{
								DateParser parsedDate = DateParser.k(sqlValueExpression.GetParameterValueAsString(), false);
								parsedDate.r(1);
								DateParser nextDay = new DateParser(parsedDate.k(), parsedDate.S(), parsedDate.Z());
								sqlValueExpression2 = new SqlValueExpression(SqlValueType.STRING, nextDay.ToString());
							}
							else if (parameterDataType == 5 || parameterDataType == 6)
							{
								DateParser dateValue = (DateParser)sqlValueExpression.GetParameterValue();
								dateValue.r(1);
								DateParser nextDate = new DateParser(dateValue.k(), dateValue.S(), dateValue.Z());
								sqlValueExpression2 = new SqlValueExpression(sqlValueExpression.GetParameterName(), new SqlValue(sqlValueExpression.GetParameterDataType(), nextDate, SqlValue.DEFAULTDATETIMEFORMATS));
							}
							// Any other parameter type leaves the criteria unchanged.
							if (sqlValueExpression2 != null)
							{
								if (@operator == ComparisonType.BIGGER)
								{
									node = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, sqlValueExpression2);
								}
								else if (@operator == ComparisonType.SMALLER_EQUAL)
								{
									node = new SqlCriteria(left, ComparisonType.SMALLER, sqlValueExpression2);
								}
							}
						}
					}
				}
			}
			return base.Visit(node);
		}
	}
}
