using System;
using SqlFunctions;

namespace EvdeFen.Sql
{
	public enum StatementType
	{
		UNKNOWN, UNPARSED, SELECT, INSERT, UPDATE, DELETE, UPSERT, DROP, CREATE, EXEC, GETDELETED, CALL, SP, SELECTINTO,
		CACHE, ALTERTABLE, REPLICATE, MERGE, CHECKCACHE, XML, ROLLBACK, RESET, QUERYCACHE, NORMAL, METAQUERY, MEMORYQUERY,
		LOADMEMORYQUERY, KILL, F, COMMIT
	}

	/// <summary>
	/// A statement as the engine holds it: the original text and the parsed statement. Parsing
	/// happens at construction; SQL that the grammar does not accept raises SqlParseException.
	/// </summary>
	public partial class SqlParser : ISqlCloneable
	{
		private readonly string original;
		private SqlStatement statement;
		private StatementType type;

		public SqlParser(string sql) : this(sql, null, StatementType.UNKNOWN) { }

		public SqlParser(string sql, Dialect dialect) : this(sql, null, StatementType.UNKNOWN, dialect) { }

		public SqlParser(SqlStatement statement) : this(null, statement, StatementType.UNKNOWN) { }

		public SqlParser(string sql, SqlStatement statement, StatementType type) : this(sql, statement, type, null) { }

		public SqlParser(string sql, SqlStatement statement, StatementType type, Dialect dialect)
		{
			original = sql;
			this.statement = statement;
			this.type = type;
			if (statement == null && sql != null)
			{
				this.statement = Parse(new SqlTokenizer(sql), dialect);
			}
			if (this.type == StatementType.UNKNOWN)
			{
				this.type = TypeOf(this.statement);
			}
		}

		/// <summary>The statements that the parser reads only for the drivers (the USE statement of common/SqlUseStatement.cs): none here.</summary>
		static partial void ParseUseStatement(SqlToken t, SqlTokenizer tokenizer, Dialect dialect, ref SqlStatement s);

		private static SqlStatement Parse(SqlTokenizer tokenizer, Dialect dialect)
		{
			SqlStatement s = dialect == null ? null : dialect.Parse(tokenizer);
			if (s == null)
			{
				SqlToken t = tokenizer.LookaheadToken2();
				if (t.Equals("SELECT"))
				{
					s = AliasHelper.ParseQuery(tokenizer, dialect);
				}
				else if (t.Equals("INSERT"))
				{
					s = ParseInsert(tokenizer, dialect);
				}
				else if (t.Equals("UPDATE"))
				{
					s = ParseUpdate(tokenizer, dialect);
				}
				else if (t.Equals("DELETE"))
				{
					s = ParseDelete(tokenizer, dialect);
				}
				else if (t.Equals("KILL"))
				{
					s = new SqlKillStatement(tokenizer, dialect);
				}
				else
				{
					ParseUseStatement(t, tokenizer, dialect, ref s);
					if (s == null)
					{
						throw tokenizer.MalformedSql("Unknown statement '" + (t.IsEmpty() ? "" : t.Value) + "'.");
					}
				}
			}
			if (tokenizer.LookaheadToken2().Equals(";"))
			{
				tokenizer.NextToken();
			}
			if (!tokenizer.IsAtEnd())
			{
				throw tokenizer.MalformedSql("Unexpected '" + tokenizer.LookaheadToken2().Value + "' after the end of the statement.");
			}
			return s;
		}

		private static SqlStatement ParseInsert(SqlTokenizer tokenizer, Dialect dialect)
		{
			tokenizer.NextToken();
			tokenizer.EnsureNextToken("INTO");
			SqlInsertStatement s = new SqlInsertStatement(dialect);
			s.SetTable(AliasHelper.ParseTableName(tokenizer, dialect));
			if (tokenizer.LookaheadToken2().Equals("("))
			{
				tokenizer.NextToken();
				s.GetColumns().AddAll(AliasHelper.ParseColumns(tokenizer, s));
				tokenizer.EnsureNextToken(")");
			}
			tokenizer.EnsureNextToken("VALUES");
			do
			{
				tokenizer.EnsureNextToken("(");
				List<SqlExpression> row = new List<SqlExpression>();
				do
				{
					row.Add(AliasHelper.ParseValue(tokenizer, s));
				}
				while (Comma(tokenizer));
				tokenizer.EnsureNextToken(")");
				if (s.GetColumns().Count > 0 && s.GetColumns().Count != row.Count)
				{
					throw tokenizer.MalformedSql("The number of columns does not match the number of values.");
				}
				s.GetValues().Add(row.ToArray());
			}
			while (Comma(tokenizer));
			for (int i = 0; i < s.GetColumns().Count; i++)
			{
				s.GetColumns()[i] = new SqlGeneralColumn(s.GetColumns()[i].GetColumnName(), s.GetValues()[0][i]);
			}
			return s;
		}

		private static SqlStatement ParseUpdate(SqlTokenizer tokenizer, Dialect dialect)
		{
			tokenizer.NextToken();
			SqlUpdateStatement s = new SqlUpdateStatement(dialect);
			s.SetTable(AliasHelper.ParseTableName(tokenizer, dialect));
			tokenizer.EnsureNextToken("SET");
			do
			{
				string name = tokenizer.NextIdentifier().Value;
				tokenizer.EnsureNextToken("=");
				s.GetValues().Add(AliasHelper.ParseValue(tokenizer, s));
				s.GetColumns().Add(new SqlGeneralColumn(name, s.GetValues()[s.GetValues().Count - 1]));
			}
			while (Comma(tokenizer));
			s.SetCriteria(AliasHelper.ParseOptionalWhere(tokenizer, s));
			return s;
		}

		private static SqlStatement ParseDelete(SqlTokenizer tokenizer, Dialect dialect)
		{
			tokenizer.NextToken();
			tokenizer.EnsureNextToken("FROM");
			SqlDeleteStatement s = new SqlDeleteStatement(dialect);
			s.SetTable(AliasHelper.ParseTableName(tokenizer, dialect));
			s.SetCriteria(AliasHelper.ParseOptionalWhere(tokenizer, s));
			return s;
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

		private static StatementType TypeOf(SqlStatement s)
		{
			if (s is SqlSelectStatement || s is SqlSelectUnionStatement) return StatementType.SELECT;
			if (s is SqlInsertStatement) return StatementType.INSERT;
			if (s is SqlUpdateStatement) return StatementType.UPDATE;
			if (s is SqlDeleteStatement) return StatementType.DELETE;
			if (s is SqlKillStatement) return StatementType.KILL;
			return StatementType.UNKNOWN;
		}

		public static SqlParser Parse(string sql)
		{
			return new SqlParser(sql);
		}

		public SqlInsertStatement GetInsert()
		{
			return statement as SqlInsertStatement;
		}

		public SqlUpdateStatement GetUpdate()
		{
			return statement as SqlUpdateStatement;
		}

		public SqlDeleteStatement GetDelete()
		{
			return statement as SqlDeleteStatement;
		}

		/// <summary>True when the statement calls a stored procedure (EXEC, CALL).</summary>
		public bool IsStoredProcedure()
		{
			return type == StatementType.EXEC || type == StatementType.CALL || type == StatementType.SP;
		}

		public string GetOriginal()
		{
			return original ?? (statement == null ? null : statement.ToString());
		}

		public SqlStatement GetStatement()
		{
			return statement;
		}

		public StatementType GetStatementType()
		{
			return type;
		}

		public SqlSelectStatement GetSelect()
		{
			return statement as SqlSelectStatement;
		}

		public SqlTable GetTable()
		{
			return statement == null ? null : statement.GetTable();
		}

		public SqlCollection<SqlColumn> GetColumns()
		{
			return statement == null ? new SqlCollection<SqlColumn>() : statement.GetColumns();
		}

		public SqlConditionNode GetCriteria()
		{
			return statement == null ? null : statement.GetCriteria();
		}

		public void Accept(ISqlQueryVisitor visitor)
		{
			if (statement != null)
			{
				statement.Accept(visitor);
			}
		}

		public object Clone()
		{
			return new SqlParser(original, statement == null ? null : (SqlStatement)statement.Clone(), type);
		}

		public override string ToString()
		{
			return GetOriginal();
		}
	}
}
