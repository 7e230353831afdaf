using SqlFunctions;

namespace EvdeFen.Sql
{
	/// <summary>
	/// CALL procedure (arguments): the procedure as the statement's table, each argument read as a value; the parameters
	/// among them ("?", @name) make the statement's parameter list, in order. 087's ExecSP builds one for its call.
	/// </summary>
	public partial class SqlCallSPStatement : SqlStatement
	{
		private SqlCollection<SqlExpression> arguments = new SqlCollection<SqlExpression>();

		public SqlCallSPStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
		{
			tokenizer.EnsureNextToken("CALL");
			SetTable(AliasHelper.ParseTableName(tokenizer, dialectProcessor));
			if (tokenizer.LookaheadToken2().Equals("("))
			{
				tokenizer.NextToken();
				if (!tokenizer.LookaheadToken2().Equals(")"))
				{
					do
					{
						SqlExpression argument = AliasHelper.ParseValue(tokenizer, this);
						arguments.Add(argument);
						SqlValueExpression value = argument as SqlValueExpression;
						if (value != null && value.IsParameter())
						{
							GetParameterList().Add(value);
						}
					}
					while (tokenizer.LookaheadToken2().Equals(",") && tokenizer.NextToken() != null);
				}
				tokenizer.EnsureNextToken(")");
			}
		}

		public SqlCallSPStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
		}

		/// <summary>The procedure's name as written (catalog and schema included).</summary>
		public string GetSPName()
		{
			return GetTable() == null ? null : GetTable().GetFullName();
		}

		public SqlCollection<SqlExpression> GetArguments()
		{
			return arguments;
		}

		public override object Clone()
		{
			SqlCallSPStatement s = new SqlCallSPStatement(dialectProcessor);
			s.Copy(this);
			s.arguments = (SqlCollection<SqlExpression>)arguments.Clone();
			s.GetParameterList().AddRange(GetParameterList());
			return s;
		}
	}

	/// <summary>UPSERT INTO table (columns) VALUES (...) or SELECT: rows written into a table, those whose keys exist updated
	/// (087's sync scripts and batches make it; the engine's parser reads no UPSERT). It is not an INSERT: the drivers test
	/// for INSERT before UPSERT.</summary>
	public class SqlUpsertStatement : SqlStatement, SqlXsertStatement
	{
		private SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
		private SqlCollection<SqlExpression> values = new SqlCollection<SqlExpression>();
		private SqlQueryStatement select;

		public SqlUpsertStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
		}

		public override SqlCollection<SqlColumn> GetColumns() { return columns; }
		public SqlCollection<SqlExpression> GetValues() { return values; }
		public SqlQueryStatement GetSelect() { return select; }
		public void SetSelect(SqlQueryStatement query) { select = query; }

		public override object Clone()
		{
			SqlUpsertStatement s = new SqlUpsertStatement(dialectProcessor);
			s.Copy(this);
			s.columns = (SqlCollection<SqlColumn>)columns.Clone();
			s.values = (SqlCollection<SqlExpression>)values.Clone();
			s.select = select == null ? null : (SqlQueryStatement)select.Clone();
			return s;
		}
	}

	public partial class SqlParser
	{
		/// <summary>The CALL statement, or null.</summary>
		public SqlCallSPStatement GetCallable()
		{
			return statement as SqlCallSPStatement;
		}

		/// <summary>The statement of an EXEC (a parser made with StatementType.EXEC), or null.</summary>
		public SqlStatement GetExec()
		{
			return type == StatementType.EXEC ? statement : null;
		}

		public SqlUpsertStatement GetUpsert()
		{
			return statement as SqlUpsertStatement;
		}
	}
}
