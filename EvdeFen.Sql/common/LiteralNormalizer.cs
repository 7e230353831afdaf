using System;
using System.Globalization;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The literal values of a statement's select list and conditions written as the connection reads them, once for the
	/// drivers' BitNormalizer (087's InsertCommand and zJD, 089's InsertCommand; like their common twin,
	/// 088's SqlLiteralNormalizer of DataAccess/SqlModProcessors.cs): a number compared with or set into a column of type
	/// double (8) or decimal (7) of its table is written in the connection's culture when that differs from the invariant
	/// culture; with the connection's AllowNormalizeBitAsBool, a 0 or 1 compared with a bit column (3) of the columns given
	/// becomes false or true. A node is rebuilt only when its text changes; parameters and NULL values stay. Each driver's
	/// BitNormalizer gives its connection's answers (the four members below).
	/// </summary>
	public abstract class LiteralNormalizer : SqlModifier
	{
		/// <summary>Whether a 0 or 1 compared with a bit column becomes false or true (the connection's AllowNormalizeBitAsBool).</summary>
		protected abstract bool NormalizesBitAsBool();

		/// <summary>The culture in which the connection reads numbers.</summary>
		protected abstract CultureInfo GetCulture();

		/// <summary>The type of a column of the named table as the connection prepares the statement; -1 when it has none of that name.</summary>
		protected abstract int GetTableColumnType(string tableName, string columnName);

		/// <summary>The type of a column among the columns given to the normalizer; -1 when none is of that name.</summary>
		protected abstract int GetGivenColumnType(string columnName);

		protected override SqlColumn Visit(SqlColumn column)
		{
			if (this._clause == CLAUSE_TYPE.COLUMNS && column is SqlGeneralColumn)
			{
				SqlGeneralColumn general = (SqlGeneralColumn)column;
				if (general.GetValueExpr() != null)
				{
					return this.NormalizeValue(general, null) as SqlColumn;
				}
			}
			return base.Visit(column);
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)node;
				SqlExpression left = criteria.GetLeft();
				SqlExpression right = criteria.GetRight();
				// A parameter on the left is rebuilt as a value of its own kind, so that the pairs below see a plain value.
				SqlValueExpression parameter = left as SqlValueExpression;
				if (parameter != null && parameter.IsParameter())
				{
					SqlValue value = parameter.Evaluate();
					object original = value.GetOriginalValue();
					if (original == null)
					{
						left = new SqlValueExpression(SqlValue.GetNullValueInstance());
					}
					else if (IsNumeric(original))
					{
						left = new SqlValueExpression(SqlValueType.NUMBER, value.GetValueAsString(null));
					}
					else if (original is bool)
					{
						left = new SqlValueExpression(SqlValueType.BOOLEAN, value.GetValueAsString(null));
					}
					else
					{
						left = new SqlValueExpression(SqlValueType.STRING, value.GetValueAsString(null));
					}
				}
				if (left is SqlGeneralColumn && right is SqlValueExpression)
				{
					right = this.NormalizeValue((SqlGeneralColumn)left, (SqlValueExpression)right);
				}
				else if (left is SqlValueExpression && right is SqlGeneralColumn)
				{
					left = this.NormalizeValue((SqlGeneralColumn)right, (SqlValueExpression)left);
				}
				if (left != criteria.GetLeft() || right != criteria.GetRight())
				{
					return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right);
				}
			}
			return base.Visit(node);
		}

		// With a value given, the value (new or not); without, the column's own value and the column or a copy of it.
		private SqlExpression NormalizeValue(SqlGeneralColumn column, SqlValueExpression valueExpr)
		{
			bool given = true;
			if (valueExpr == null)
			{
				valueExpr = column.GetValueExpr() as SqlValueExpression;
				given = false;
			}
			if (valueExpr != null && !valueExpr.IsParameter())
			{
				SqlValue value = valueExpr.Evaluate();
				if (value != null && value.GetValueType() != SqlValueType.NULL)
				{
					CultureInfo culture = this.GetCulture();
					object original = value.GetOriginalValue();
					string text = null;
					if (original is string)
					{
						if (this.NormalizesBitAsBool())
						{
							text = this.NormalizeBitValue(column.GetColumnName(), value.GetValueType(), (string)original);
						}
						if (text == null && value.GetValueType() == SqlValueType.NUMBER && !CultureInfo.InvariantCulture.Equals(culture))
						{
							SqlTable table = this._statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
							text = table == null || table.GetName() == null ? (string)original : this.NormalizeNumber(table.GetName(), column.GetColumnName(), (string)original, culture);
						}
					}
					if (text != null && !((string)original).Equals(text))
					{
						valueExpr = new SqlValueExpression(null, new SqlValue(value.GetValueType(), text));
						if (given)
						{
							return valueExpr;
						}
						if (column.HasAlias())
						{
							return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetAlias(), valueExpr);
						}
						return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), valueExpr);
					}
				}
			}
			return given ? (SqlExpression)valueExpr : column;
		}

		// An invariant number rewritten in the culture for a double (8) or decimal (7) column of the table; any failure keeps the text.
		private string NormalizeNumber(string tableName, string columnName, string value, CultureInfo culture)
		{
			if (value == null || value.Length <= 0)
			{
				return value;
			}
			try
			{
				int type = this.GetTableColumnType(tableName, columnName);
				if (type == 8)
				{
					return double.Parse(value, CultureInfo.InvariantCulture.NumberFormat).ToString(null, culture);
				}
				if (type == 7)
				{
					return decimal.Parse(value, CultureInfo.InvariantCulture.NumberFormat).ToString(null, culture);
				}
			}
			catch (Exception)
			{
			}
			return value;
		}

		// "false" or "true" for a number 0 or 1 set into or compared with a bit column (3) of the columns given; null for no conversion.
		private string NormalizeBitValue(string columnName, SqlValueType valueType, string value)
		{
			if (valueType != SqlValueType.NUMBER)
			{
				return null;
			}
			try
			{
				if (this.GetGivenColumnType(columnName) != 3)
				{
					return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
			int number;
			if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) number = -1;
			return number == 0 ? "false" : number == 1 ? "true" : null;
		}

		private static bool IsNumeric(object value)
		{
			return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
		}
	}
}
