using System;
using System.Text;
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	/// <summary>ALTER TABLE statement; its action is parsed by the dialect.</summary>
	public partial class SqlAlterTableStatement : SqlStatement
	{
		private AlterAction action;
		private bool ifExists;

		public SqlAlterTableStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		/// <summary>ALTER TABLE [IF EXISTS] with its action, put together in code (the drivers' cache writers).</summary>
		public SqlAlterTableStatement(bool ifExists, AlterAction action) : base(null)
		{
			this.ifExists = ifExists;
			this.action = action;
		}

		/// <summary>True when the statement or its action is conditional (IF EXISTS).</summary>
		public bool HasIfExists()
		{
			return ifExists || (action is AlterTableAction a && a.HasIfExistsForColumn());
		}

		public AlterAction GetAlterTableAction()
		{
			return action;
		}

		public void SetAlterTableAction(AlterAction a)
		{
			action = a;
		}

		public override object Clone()
		{
			SqlAlterTableStatement s = new SqlAlterTableStatement(dialectProcessor);
			s.Copy(this);
			s.action = action;
			s.ifExists = ifExists;
			return s;
		}
	}

	/// <summary>RENAME COLUMN a TO b.</summary>
	public sealed class ReNameColumnAction : AlterTableAction
	{
		private readonly SqlGeneralColumn src;
		private readonly SqlGeneralColumn to;

		public ReNameColumnAction(SqlColumn src, SqlColumn to) : base(SqlAlterOptions.RENAME_COLUMN)
		{
			this.src = (SqlGeneralColumn)src;
			this.to = (SqlGeneralColumn)to;
		}

		public SqlGeneralColumn GetSrcColumn()
		{
			return src;
		}

		public SqlGeneralColumn GetNameToColumn()
		{
			return to;
		}
	}

	/// <summary>Writes expressions and column lists back as SQL text with a dialect's rebuild options.</summary>
	public partial class SqlBuilder
	{
		private readonly Dialect dialect;
		private RebuildOptions options = RebuildOptions.SQL;

		protected SqlBuilder(Dialect dialect)
		{
			this.dialect = dialect;
		}

		public static SqlBuilder CreateBuilder()
		{
			return new SqlBuilder(null);
		}

		public static SqlBuilder CreateBuilder(Dialect dialect)
		{
			SqlBuilder b = new SqlBuilder(dialect);
			if (dialect != null)
			{
				b.options = dialect.GetRebuildOptions();
			}
			return b;
		}

		public void SetBuildOptions(RebuildOptions o)
		{
			options = o;
		}

		/// <summary>CAST's type written as SQL only when it is a type name given as text (word(s)) and its sizes numbers or MAX, none a parameter; else CAST is written as any function.</summary>
		private static bool IsCastType(SqlCollection<SqlExpression> p)
		{
			if (p.Count < 2 || p.Count > 4 || !(p[1] is SqlValueExpression t) || t.IsParameter() || t.GetValue().GetValueType() != SqlValueType.STRING
				|| !System.Text.RegularExpressions.Regex.IsMatch(t.GetValue().GetValueAsString(""), "^[A-Za-z_][A-Za-z0-9_]*( [A-Za-z_][A-Za-z0-9_]*)*$"))
			{
				return false;
			}
			for (int i = 2; i < p.Count; i++)
			{
				if (!(p[i] is SqlValueExpression v) || v.IsParameter() || !(v.GetValue().GetValueType() == SqlValueType.NUMBER
					|| string.Equals(v.GetValue().GetValueAsString(""), "MAX", StringComparison.OrdinalIgnoreCase)))
				{
					return false;
				}
			}
			return true;
		}

		public string Build(SqlExpression e)
		{
			if (e is SqlWildcardColumn)
			{
				return "*";
			}
			if (e is SqlFormulaColumn cf && string.Equals(cf.GetName(), "CASE", StringComparison.OrdinalIgnoreCase))
			{
				SqlCollection<SqlExpression> p = cf.GetParameters();
				StringBuilder sb = new StringBuilder("CASE").Append(p.Count > 0 && p[0] != null ? " " + BuildExpr(p[0]) : "");
				int w = 1;
				for (; w + 1 < p.Count; w += 2)
				{
					sb.Append(" WHEN ").Append(BuildExpr(p[w])).Append(" THEN ").Append(BuildExpr(p[w + 1]));
				}
				return sb.Append(w < p.Count ? " ELSE " + BuildExpr(p[w]) : "").Append(" END").ToString();
			}
			if (e is SqlFormulaColumn cast && string.Equals(cast.GetName(), "CAST", StringComparison.OrdinalIgnoreCase) && IsCastType(cast.GetParameters()))
			{
				// The parser's CAST(x, 'type'[, n[, m]]) written back as CAST(x AS type[(n[, m])]).
				SqlCollection<SqlExpression> p = cast.GetParameters();
				StringBuilder sb = new StringBuilder("CAST(").Append(BuildExpr(p[0])).Append(" AS ").Append(((SqlValueExpression)p[1]).GetValue().GetValueAsString(""));
				for (int i = 2; i < p.Count; i++)
				{
					sb.Append(i > 2 ? ", " : "(").Append(((SqlValueExpression)p[i]).GetValue().GetValueAsString(""));
				}
				return sb.Append(p.Count > 2 ? "))" : ")").ToString();
			}
			if (e is SqlFormulaColumn f)
			{
				StringBuilder sb = new StringBuilder(f.GetName()).Append('(').Append(f.IsDistinct() ? "DISTINCT " : "");
				for (int i = 0; i < f.GetParameters().Count; i++)
				{
					sb.Append(i > 0 ? ", " : "").Append(BuildExpr(f.GetParameters()[i]));
				}
				return sb.Append(')').ToString();
			}
			if (e is SqlColumn c && c.GetExpr() == null)
			{
				return (c.GetTable() != null ? options.QuoteIdentifier(c.GetTable().GetValueName()) + "." : "") + options.QuoteIdentifier(c.GetName());
			}
			if (e is SqlColumn cc)
			{
				return Build(cc.GetExpr());
			}
			if (e is SqlOperationExpression o)
			{
				return "(" + Build(o.GetLeft()) + " " + o.GetOperatorAsString() + " " + Build(o.GetRight()) + ")";
			}
			if (e is SqlValueExpression v && v.IsParameter())
			{
				return options.GetResolveParameterValues() ? Literal(v.GetValue()) : options.FormatParameter(v.GetParameterName());
			}
			return e == null ? "" : e.ToString();
		}
	}
}

namespace SqlFunctions
{
	/// <summary>Parsing and writing steps that several dialects share.</summary>
	public static partial class DialectUtilities
	{
		public static string ParseIdentifierName(SqlToken token, Dialect dialect)
		{
			return dialect == null ? token.Value : dialect.ParseIdentifierName(token);
		}

		/// <summary>type [(size [, scale])], with multi-word types such as DOUBLE PRECISION kept whole. With a list of the
		/// dialect's type names, a further word joins the type only while the joined text begins one of them.</summary>
		public static DataTypeDefinition ParseDataType(SqlTokenizer tokenizer, string[] dataTypes)
		{
			StringBuilder type = new StringBuilder(tokenizer.NextToken().Value);
			while (tokenizer.LookaheadToken2().Kind == TokenKind.Identifier
				&& (dataTypes == null || System.Array.Exists(dataTypes, n => n.StartsWith(type + " " + tokenizer.LookaheadToken2().Value, StringComparison.OrdinalIgnoreCase))))
			{
				type.Append(' ').Append(tokenizer.NextToken().Value);
			}
			string[] factors = new string[0];
			if (tokenizer.LookaheadToken2().Equals("("))
			{
				tokenizer.NextToken();
				System.Collections.Generic.List<string> f = new System.Collections.Generic.List<string>();
				do
				{
					f.Add(tokenizer.NextToken().Value);
				}
				while (tokenizer.NextToken().Equals(","));
				factors = f.ToArray();
			}
			return new DataTypeDefinition(type.ToString(), factors);
		}

		public static SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer, object unused, Dialect dialect)
		{
			SqlColumnDefinition def = new SqlColumnDefinition(ParseIdentifierName(tokenizer.NextToken(), dialect));
			DataTypeDefinition type = ParseDataType(tokenizer, null);
			def.DataType = type.GetDataType();
			if (type.GetFactors().Length >= 1)
			{
				def.ColumnSize = type.GetFactors()[0];
			}
			if (type.GetFactors().Length >= 2)
			{
				def.Scale = type.GetFactors()[1];
			}
			return def;
		}

		public static string AppendDataType(string dataType, string columnSize, string scale)
		{
			if (string.IsNullOrEmpty(columnSize))
			{
				return dataType;
			}
			return dataType + "(" + columnSize + (string.IsNullOrEmpty(scale) ? "" : "," + scale) + ")";
		}

		public static string BuildNegateColumn(SqlFormulaColumn column, SqlBuilder builder)
		{
			return "-(" + builder.Build(column.GetParameters()[0]) + ")";
		}
	}

	/// <summary>Escapes the quote character of the rebuild options inside an identifier.</summary>
	public static partial class QuoteHelper
	{
		public static string j(string name, RebuildOptions options)
		{
			string quoted = options.QuoteIdentifier("");
			if (quoted.Length < 2 || name == null)
			{
				return name;
			}
			string close = quoted.Substring(quoted.Length - 1);
			return name.Replace(close, close + close);
		}
	}

	/// <summary>Formats a message with its arguments.</summary>
	public static class hDA
	{
		public static string n(string format, object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}
	}

	public static partial class StringUtil2
	{
		/// <summary>Unquoted identifiers fold to lower case.</summary>
		public static string gx(string s)
		{
			return s == null ? null : s.ToLowerInvariant();
		}

		/// <summary>True for null, an empty string and false.</summary>
		public static bool ge(object o)
		{
			return o == null || (o is string s && s.Length == 0) || (o is bool b && !b);
		}

		public static bool ch(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}

	public static partial class AliasHelper
	{
		public static SqlTable ParseItemReference(SqlTokenizer tokenizer, Dialect dialect)
		{
			return ParseTableName(tokenizer, dialect);
		}

		public static SqlQueryStatement ParseQueryStatement(SqlTokenizer tokenizer, Dialect dialect)
		{
			return ParseQuery(tokenizer, dialect);
		}

		/// <summary>The name of a constraint after CONSTRAINT.</summary>
		public static SqlTable RR(SqlTokenizer tokenizer, Dialect dialect)
		{
			return new SqlTable(DialectUtilities.ParseIdentifierName(tokenizer.NextToken(), dialect));
		}

		/// <summary>A column name, qualified or not.</summary>
		public static SqlGeneralColumn Rt(SqlTokenizer tokenizer, Dialect dialect)
		{
			string name = DialectUtilities.ParseIdentifierName(tokenizer.NextToken(), dialect);
			if (tokenizer.LookaheadToken2().Equals("."))
			{
				tokenizer.NextToken();
				return new SqlGeneralColumn(new SqlTable(name), DialectUtilities.ParseIdentifierName(tokenizer.NextToken(), dialect));
			}
			return new SqlGeneralColumn(name);
		}

		/// <summary>PRIMARY KEY (cols), UNIQUE (cols), CHECK (condition) or FOREIGN KEY (cols) REFERENCES t (cols).</summary>
		public static TableConstraint RJ(SqlTokenizer tokenizer, SqlStatement statement)
		{
			SqlToken t = tokenizer.NextToken();
			if (t.Equals("PRIMARY") || t.Equals("UNIQUE"))
			{
				TableConstraintType type = t.Equals("PRIMARY") ? TableConstraintType.PRIMARY_KEY : TableConstraintType.UNIQUE;
				if (type == TableConstraintType.PRIMARY_KEY)
				{
					tokenizer.EnsureNextToken("KEY");
				}
				return new UniqueConstraint(type, ParenColumns(tokenizer, statement));
			}
			if (t.Equals("CHECK"))
			{
				tokenizer.EnsureNextToken("(");
				SqlExpression e = ParseValue(tokenizer, statement);
				tokenizer.EnsureNextToken(")");
				return new CheckConstraint(e);
			}
			if (t.Equals("FOREIGN"))
			{
				tokenizer.EnsureNextToken("KEY");
				SqlCollection<SqlColumn> cols = ParenColumns(tokenizer, statement);
				tokenizer.EnsureNextToken("REFERENCES");
				ReferentialConstraint r = new ReferentialConstraint(cols, ParseTableName(tokenizer, statement.GetDialectProcessor()));
				if (tokenizer.LookaheadToken2().Equals("("))
				{
					r.SetReferencedColumns(ParenColumns(tokenizer, statement));
				}
				return r;
			}
			throw tokenizer.MalformedSql("Expected a table constraint but found '" + t.Value + "'.");
		}

		private static SqlCollection<SqlColumn> ParenColumns(SqlTokenizer tokenizer, SqlStatement statement)
		{
			tokenizer.EnsureNextToken("(");
			SqlCollection<SqlColumn> cols = ParseColumns(tokenizer, statement);
			tokenizer.EnsureNextToken(")");
			return cols;
		}
	}
}
