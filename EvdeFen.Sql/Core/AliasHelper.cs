using System;
using System.Globalization;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The grammar of the engine: reads tables, columns, values, conditions and the clauses of a
	/// query from a tokenizer. Statements and dialects call these to parse their own parts.
	/// </summary>
	public static partial class AliasHelper
	{
		public static SqlTable ParseTableName(SqlTokenizer tokenizer, Dialect dialect)
		{
			SqlToken t = tokenizer.NextToken();
			if (t.IsEmpty() || t.Kind == TokenKind.Operator || t.Kind == TokenKind.Number || (t.Kind == TokenKind.Keyword && !t.Quoted))
			{
				throw tokenizer.MalformedSql("Expected table name but found '" + (t.IsEmpty() ? "end of statement" : t.Value) + "'.");
			}
			string a = Name(t, dialect), b = null, c = null;
			if (tokenizer.LookaheadToken2().Equals("."))
			{
				tokenizer.NextToken();
				b = Name(tokenizer.NextIdentifier(), dialect);
				if (tokenizer.LookaheadToken2().Equals("."))
				{
					tokenizer.NextToken();
					c = Name(tokenizer.NextIdentifier(), dialect);
				}
			}
			if (c != null)
			{
				return new SqlTable(a, b, c, null);
			}
			return b != null ? new SqlTable(null, a, b, null) : new SqlTable(a);
		}

		public static SqlTable Rm(SqlTokenizer tokenizer, Dialect dialect)
		{
			return ParseTableName(tokenizer, dialect);
		}

		/// <summary>A table with its alias, a nested query, and the joins that follow it.</summary>
		public static SqlTable ParseTable(SqlTokenizer tokenizer, Dialect dialect)
		{
			SqlTable table;
			if (tokenizer.LookaheadToken2().Equals("("))
			{
				tokenizer.NextToken();
				SqlQueryStatement q = ParseQuery(tokenizer, dialect);
				tokenizer.EnsureNextToken(")");
				table = new SqlTable(q, ParseAlias(tokenizer));
			}
			else
			{
				table = ParseTableName(tokenizer, dialect);
				table.SetAlias(ParseAlias(tokenizer));
			}
			SqlTable last = table;
			while (true)
			{
				JoinType type;
				SqlToken t = tokenizer.LookaheadToken2();
				if (t.Equals(","))
				{
					type = JoinType.CROSS;
				}
				else if (t.Equals("JOIN") || t.Equals("INNER"))
				{
					type = JoinType.INNER;
				}
				else if (t.Equals("LEFT"))
				{
					type = JoinType.LEFT;
				}
				else if (t.Equals("RIGHT"))
				{
					type = JoinType.RIGHT;
				}
				else if (t.Equals("FULL"))
				{
					type = JoinType.FULL;
				}
				else if (t.Equals("CROSS"))
				{
					type = JoinType.CROSS;
				}
				else
				{
					return table;
				}
				tokenizer.NextToken();
				if (!t.Equals(","))
				{
					if (tokenizer.LookaheadToken2().Equals("OUTER"))
					{
						tokenizer.NextToken();
					}
					if (!t.Equals("JOIN"))
					{
						tokenizer.EnsureNextToken("JOIN");
					}
				}
				SqlTable right = ParseTableName(tokenizer, dialect);
				right.SetAlias(ParseAlias(tokenizer));
				SqlConditionNode on = null;
				if (tokenizer.LookaheadToken2().Equals("ON"))
				{
					tokenizer.NextToken();
					on = ParseCondition(tokenizer, null);
				}
				else if (type != JoinType.CROSS)
				{
					throw tokenizer.MalformedSql("Expected ON after the joined table " + right.GetName() + ".");
				}
				last.SetJoin(new SqlJoin(type, right, on));
				last = right;
			}
		}

		public static SqlQueryStatement ParseQuery(SqlTokenizer tokenizer, Dialect dialect)
		{
			tokenizer.EnsureNextToken("SELECT");
			SqlSelectStatement s = new SqlSelectStatement(dialect);
			if (tokenizer.LookaheadToken2().Equals("DISTINCT"))
			{
				tokenizer.NextToken();
				s.SetDistinct(true);
			}
			if (tokenizer.LookaheadToken2().Equals("TOP"))
			{
				tokenizer.NextToken();
				// TOP n or TOP (n): one factor, so that the '*' of TOP 1 * is the column list.
				s.SetLimitExpr(ParseFactor(tokenizer, s));
			}
			s.SetColumns(ParseSelectColumns(tokenizer, s));
			if (tokenizer.LookaheadToken2().Equals("FROM"))
			{
				tokenizer.NextToken();
				s.SetTable(ParseTable(tokenizer, dialect));
			}
			s.SetCriteria(ParseOptionalWhere(tokenizer, s));
			if (tokenizer.LookaheadToken2().Equals("GROUP"))
			{
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("BY");
				SqlCollection<SqlExpression> g = new SqlCollection<SqlExpression>();
				do
				{
					g.Add(ParseValue(tokenizer, s));
				}
				while (Comma(tokenizer));
				s.SetGroupBy(g);
			}
			if (tokenizer.LookaheadToken2().Equals("HAVING"))
			{
				tokenizer.NextToken();
				s.SetHavingClause(ParseCondition(tokenizer, s));
			}
			if (IsUnion(tokenizer)) return ParseUnion(s, tokenizer, dialect);
			ParseOptionalOrderBy(s, tokenizer);
			ParseOptionalLimit(s, tokenizer);
			return s;
		}

		public static SqlConditionNode ParseOptionalWhere(SqlTokenizer tokenizer, SqlStatement statement)
		{
			if (!tokenizer.LookaheadToken2().Equals("WHERE"))
			{
				return null;
			}
			tokenizer.NextToken();
			return ParseCondition(tokenizer, statement);
		}

		public static void ParseOptionalOrderBy(SqlSelectStatement statement, SqlTokenizer tokenizer)
		{
			if (!tokenizer.LookaheadToken2().Equals("ORDER"))
			{
				return;
			}
			tokenizer.NextToken();
			tokenizer.EnsureNextToken("BY");
			SqlCollection<SqlOrderSpec> order = new SqlCollection<SqlOrderSpec>();
			do
			{
				SqlExpression e = ParseValue(tokenizer, statement);
				SortOrder dir = SortOrder.Asc;
				if (tokenizer.LookaheadToken2().Equals("DESC"))
				{
					tokenizer.NextToken();
					dir = SortOrder.Desc;
				}
				else if (tokenizer.LookaheadToken2().Equals("ASC"))
				{
					tokenizer.NextToken();
				}
				order.Add(new SqlOrderSpec(e, dir));
			}
			while (Comma(tokenizer));
			statement.SetOrderBy(order);
		}

		public static void ParseOptionalLimit(SqlSelectStatement statement, SqlTokenizer tokenizer)
		{
			if (tokenizer.LookaheadToken2().Equals("LIMIT"))
			{
				tokenizer.NextToken();
				statement.SetLimitExpr(ParseValue(tokenizer, statement));
			}
			if (tokenizer.LookaheadToken2().Equals("OFFSET"))
			{
				tokenizer.NextToken();
				statement.SetOffsetExpr(ParseValue(tokenizer, statement));
			}
		}

		/// <summary>A list of column names: a, b, c.</summary>
		public static SqlCollection<SqlColumn> ParseColumns(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
			do
			{
				cols.Add(new SqlGeneralColumn(Name(tokenizer.NextIdentifier(), statement == null ? null : statement.GetDialectProcessor())));
			}
			while (Comma(tokenizer));
			return cols;
		}

		public static SqlCollection<SqlColumn> ParseSelectColumns(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
			do
			{
				if (tokenizer.LookaheadToken2().Equals("*"))
				{
					tokenizer.NextToken();
					cols.Add(new SqlWildcardColumn());
					continue;
				}
				SqlExpression e = ParseValue(tokenizer, statement);
				string alias = ParseAlias(tokenizer);
				cols.Add(ToColumn(e, alias));
			}
			while (Comma(tokenizer));
			return cols;
		}

		private static SqlColumn ToColumn(SqlExpression e, string alias)
		{
			if (e is SqlColumn c)
			{
				if (alias != null)
				{
					c.SetAlias(alias);
				}
				return c;
			}
			if (e is SqlValueExpression v)
			{
				return new SqlConstantColumn(alias ?? v.ToString(), v);
			}
			if (e is SqlOperationExpression o)
			{
				return new SqlOperationColumn(alias, o);
			}
			if (e is SqlSubQueryExpression q)
			{
				return new SqlSubQueryColumn(alias, q);
			}
			throw new SqlParseException("Malformed SQL Statement: unexpected column expression.");
		}

		private static string ParseAlias(SqlTokenizer tokenizer)
		{
			SqlToken t = tokenizer.LookaheadToken2();
			if (t.Equals("AS"))
			{
				tokenizer.NextToken();
				return tokenizer.NextToken().Value;
			}
			if ((t.Kind == TokenKind.Identifier) || (t.Kind == TokenKind.Str && t.Quoted))
			{
				tokenizer.NextToken();
				return t.Value;
			}
			return null;
		}

		private static bool Comma(SqlTokenizer tokenizer)
		{
			if (tokenizer.LookaheadToken2().Equals(","))
			{
				tokenizer.NextToken();
				return true;
			}
			return false;
		}

		private static string Name(SqlToken t, Dialect dialect)
		{
			return dialect != null ? dialect.ParseIdentifierName(t) : t.Value;
		}

		// condition := and (OR and)* ; and := not (AND not)* ; not := NOT not | EXISTS (q) | (cond) | predicate
		public static SqlConditionNode ParseCondition(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlConditionNode left = ParseAnd(tokenizer, statement);
			while (tokenizer.LookaheadToken2().Equals("OR"))
			{
				tokenizer.NextToken();
				left = new SqlCondition(left, SqlLogicalOperator.Or, ParseAnd(tokenizer, statement));
			}
			return left;
		}

		private static SqlConditionNode ParseAnd(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlConditionNode left = ParseNot(tokenizer, statement);
			while (tokenizer.LookaheadToken2().Equals("AND"))
			{
				tokenizer.NextToken();
				left = new SqlCondition(left, SqlLogicalOperator.And, ParseNot(tokenizer, statement));
			}
			return left;
		}

		private static SqlConditionNode ParseNot(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlToken t = tokenizer.LookaheadToken2();
			if (t.Equals("NOT"))
			{
				tokenizer.NextToken();
				return new SqlConditionNot(ParseNot(tokenizer, statement));
			}
			if (t.Equals("EXISTS"))
			{
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("(");
				SqlQueryStatement q = ParseQuery(tokenizer, statement == null ? null : statement.GetDialectProcessor());
				tokenizer.EnsureNextToken(")");
				return new SqlConditionExists(q);
			}
			if (t.Equals("("))
			{
				// A parenthesis opens either a nested condition or an expression: try the condition first.
				int start = tokenizer.CurrentPosition();
				tokenizer.NextToken();
				if (!tokenizer.LookaheadToken2().Equals("SELECT"))
				{
					try
					{
						SqlConditionNode inner = ParseCondition(tokenizer, statement);
						tokenizer.EnsureNextToken(")");
						SqlToken next = tokenizer.LookaheadToken2();
						if (!IsComparison(next))
						{
							return inner;
						}
					}
					catch (SqlParseException)
					{
					}
				}
				tokenizer.Backtrack(start);
			}
			return ParsePredicate(tokenizer, statement);
		}

		private static bool IsComparison(SqlToken t)
		{
			return t.Equals("=") || t.Equals("<>") || t.Equals("!=") || t.Equals("<") || t.Equals(">") || t.Equals("<=") || t.Equals(">=")
				|| t.Equals("+") || t.Equals("-") || t.Equals("*") || t.Equals("/") || t.Equals("||")
				|| t.Equals("IS") || t.Equals("IN") || t.Equals("LIKE") || t.Equals("BETWEEN") || t.Equals("NOT");
		}

		private static SqlConditionNode ParsePredicate(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlExpression left = ParseValue(tokenizer, statement);
			SqlToken t = tokenizer.NextToken();
			bool not = false;
			if (t.Equals("IS"))
			{
				if (tokenizer.LookaheadToken2().Equals("NOT"))
				{
					tokenizer.NextToken();
					not = true;
				}
				tokenizer.EnsureNextToken("NULL");
				return new SqlCriteria(left, not ? ComparisonType.IS_NOT : ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance()));
			}
			if (t.Equals("NOT"))
			{
				not = true;
				t = tokenizer.NextToken();
			}
			if (t.Equals("IN"))
			{
				tokenizer.EnsureNextToken("(");
				if (tokenizer.LookaheadToken2().Equals("SELECT"))
				{
					SqlQueryStatement q = ParseQuery(tokenizer, statement == null ? null : statement.GetDialectProcessor());
					tokenizer.EnsureNextToken(")");
					return new SqlConditionInSelect(left, q, false, not ? ComparisonType.NOT_IN : ComparisonType.IN);
				}
				SqlCollection<SqlExpression> values = new SqlCollection<SqlExpression>();
				do
				{
					values.Add(ParseValue(tokenizer, statement));
				}
				while (Comma(tokenizer));
				tokenizer.EnsureNextToken(")");
				return new SqlCriteria(left, not ? ComparisonType.NOT_IN : ComparisonType.IN, values);
			}
			if (t.Equals("LIKE"))
			{
				return new SqlCriteria(left, not ? ComparisonType.NOT_LIKE : ComparisonType.LIKE, ParseValue(tokenizer, statement));
			}
			if (t.Equals("BETWEEN"))
			{
				SqlExpression low = ParseValue(tokenizer, statement);
				tokenizer.EnsureNextToken("AND");
				SqlExpression high = ParseValue(tokenizer, statement);
				SqlConditionNode range = new SqlCondition(new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, low), SqlLogicalOperator.And, new SqlCriteria(left, ComparisonType.SMALLER_EQUAL, high));
				return not ? new SqlConditionNot(range) : range;
			}
			if (not)
			{
				throw tokenizer.MalformedSql("Expected IN, LIKE or BETWEEN after NOT.");
			}
			ComparisonType op;
			switch (t.Value)
			{
				case "=": op = ComparisonType.EQUAL; break;
				case "<>":
				case "!=": op = ComparisonType.NOT_EQUAL; break;
				case ">": op = ComparisonType.BIGGER; break;
				case ">=": op = ComparisonType.BIGGER_EQUAL; break;
				case "<": op = ComparisonType.SMALLER; break;
				case "<=": op = ComparisonType.SMALLER_EQUAL; break;
				default:
					throw tokenizer.MalformedSql("Expected a comparison operator but found '" + (t.IsEmpty() ? "end of statement" : t.Value) + "'.");
			}
			return new SqlCriteria(left, op, ParseValue(tokenizer, statement));
		}

		// value := term (('+'|'-'|'||') term)* ; term := factor (('*'|'/'|'%') factor)*
		public static SqlExpression ParseValue(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlExpression left = ParseTerm(tokenizer, statement);
			while (true)
			{
				SqlToken t = tokenizer.LookaheadToken2();
				SqlOperationType op;
				if (t.Equals("+")) op = SqlOperationType.PLUS;
				else if (t.Equals("-")) op = SqlOperationType.MINUS;
				else if (t.Equals("||")) op = SqlOperationType.CONCAT;
				else return left;
				tokenizer.NextToken();
				left = new SqlOperationExpression(op, left, ParseTerm(tokenizer, statement));
			}
		}

		private static SqlExpression ParseTerm(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlExpression left = ParseFactor(tokenizer, statement);
			while (true)
			{
				SqlToken t = tokenizer.LookaheadToken2();
				SqlOperationType op;
				if (t.Equals("*")) op = SqlOperationType.MULTIPLY;
				else if (t.Equals("/")) op = SqlOperationType.DIVIDE;
				else if (t.Equals("%")) op = SqlOperationType.MODULUS;
				else return left;
				tokenizer.NextToken();
				left = new SqlOperationExpression(op, left, ParseFactor(tokenizer, statement));
			}
		}

		private static SqlExpression ParseFactor(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlToken t = tokenizer.NextToken();
			if (t.IsEmpty())
			{
				throw tokenizer.MalformedSql("Expected a value but the statement ended prematurely.");
			}
			switch (t.Kind)
			{
				case TokenKind.Str:
					return new SqlValueExpression(SqlValueType.STRING, t.Value);
				case TokenKind.Number:
					if (long.TryParse(t.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l))
					{
						return new SqlValueExpression(SqlValueType.NUMBER, l);
					}
					return new SqlValueExpression(SqlValueType.NUMBER, double.Parse(t.Value, CultureInfo.InvariantCulture));
				case TokenKind.Parameter:
					return SqlValueExpression.CreateParameter(t.Value);
				case TokenKind.Bool:
					return new SqlValueExpression(SqlValueType.BOOLEAN, t.Equals("TRUE"));
			}
			if (t.Equals("NULL"))
			{
				return new SqlValueExpression(SqlValue.GetNullValueInstance());
			}
			if (t.Equals("-"))
			{
				return new SqlOperationExpression(SqlOperationType.MINUS, new SqlValueExpression(SqlValueType.NUMBER, 0L), ParseFactor(tokenizer, statement));
			}
			if (t.Equals("("))
			{
				SqlExpression e;
				if (tokenizer.LookaheadToken2().Equals("SELECT"))
				{
					e = new SqlSubQueryExpression(ParseQuery(tokenizer, statement == null ? null : statement.GetDialectProcessor()));
				}
				else
				{
					e = ParseValue(tokenizer, statement);
				}
				tokenizer.EnsureNextToken(")");
				return e;
			}
			if (t.Equals("CASE"))
			{
				// CASE [x] WHEN v THEN r ... [ELSE e] END, held as the drivers' rewriters build it: the operand (null when searched), the WHEN/THEN pairs, the ELSE.
				SqlCollection<SqlExpression> parts = new SqlCollection<SqlExpression>();
				parts.Add(tokenizer.LookaheadToken2().Equals("WHEN") ? null : ParseValue(tokenizer, statement));
				do
				{
					tokenizer.EnsureNextToken("WHEN");
					parts.Add(parts[0] == null ? ParseCondition(tokenizer, statement) : ParseValue(tokenizer, statement));
					tokenizer.EnsureNextToken("THEN");
					parts.Add(ParseValue(tokenizer, statement));
				}
				while (tokenizer.LookaheadToken2().Equals("WHEN"));
				if (tokenizer.LookaheadToken2().Equals("ELSE"))
				{
					tokenizer.NextToken();
					parts.Add(ParseValue(tokenizer, statement));
				}
				tokenizer.EnsureNextToken("END");
				return new SqlFormulaColumn("CASE", parts);
			}
			if (t.Kind == TokenKind.Operator || (t.Kind == TokenKind.Keyword && !t.Quoted))
			{
				throw tokenizer.MalformedSql("Unexpected '" + t.Value + "'.");
			}
			if (tokenizer.LookaheadToken2().Equals("("))
			{
				tokenizer.NextToken();
				SqlCollection<SqlExpression> args = new SqlCollection<SqlExpression>();
				bool distinct = false;
				if (!tokenizer.LookaheadToken2().Equals(")"))
				{
					if (tokenizer.LookaheadToken2().Equals("DISTINCT"))
					{
						tokenizer.NextToken();
						distinct = true;
					}
					do
					{
						if (tokenizer.LookaheadToken2().Equals("*"))
						{
							tokenizer.NextToken();
							args.Add(new SqlWildcardColumn());
						}
						else
						{
							// A condition as an argument (IF(a > 5, ...), IIF(NOT ..., ...)) is read as a condition, the WHEN the drivers' rewriters take.
							int start = tokenizer.CurrentPosition();
							SqlExpression a = null;
							try
							{
								a = ParseValue(tokenizer, statement);
							}
							catch (SqlParseException)
							{
							}
							SqlToken next = tokenizer.LookaheadToken2();
							if (a == null || IsComparison(next) || next.Equals("AND") || next.Equals("OR"))
							{
								tokenizer.Backtrack(start);
								a = ParseCondition(tokenizer, statement);
							}
							args.Add(a);
						}
					}
					while (Comma(tokenizer));
				}
				if (t.Equals("CAST") && args.Count == 1 && tokenizer.LookaheadToken2().Equals("AS"))
				{
					// CAST(x AS type[(n[, m])]) as the drivers' CAST functions read it: x, the type's name (its words, DOUBLE PRECISION), then n and m (a number or MAX).
					tokenizer.NextToken();
					string type = tokenizer.NextToken().Value;
					while (!tokenizer.LookaheadToken2().Equals("(") && !tokenizer.LookaheadToken2().Equals(")") && !tokenizer.LookaheadToken2().Equals(",") && !tokenizer.LookaheadToken2().IsEmpty())
					{
						type += " " + tokenizer.NextToken().Value;
					}
					args.Add(new SqlValueExpression(SqlValueType.STRING, type));
					if (tokenizer.LookaheadToken2().Equals("("))
					{
						tokenizer.NextToken();
						do
						{
							string size = tokenizer.NextToken().Value;
							args.Add(long.TryParse(size, NumberStyles.None, CultureInfo.InvariantCulture, out long n) ? new SqlValueExpression(SqlValueType.NUMBER, n) : new SqlValueExpression(SqlValueType.STRING, size));
						}
						while (Comma(tokenizer));
						tokenizer.EnsureNextToken(")");
					}
				}
				tokenizer.EnsureNextToken(")");
				SqlFormulaColumn f = new SqlFormulaColumn(t.Value.ToUpperInvariant(), args);
				f.SetDistinct(distinct);
				return f;
			}
			Dialect dialect = statement == null ? null : statement.GetDialectProcessor();
			string name = Name(t, dialect);
			if (tokenizer.LookaheadToken2().Equals("."))
			{
				tokenizer.NextToken();
				if (tokenizer.LookaheadToken2().Equals("*"))
				{
					tokenizer.NextToken();
					return new SqlWildcardColumn(new SqlTable(null, null, name, name));
				}
				string column = Name(tokenizer.NextIdentifier(), dialect);
				return new SqlGeneralColumn(new SqlTable(null, null, name, name), column);
			}
			return new SqlGeneralColumn(name);
		}
	}
}
