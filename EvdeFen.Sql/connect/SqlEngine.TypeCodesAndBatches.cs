using System.Collections.Generic;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>Engine members that the Connect driver (087) calls, from their callers:
	/// the type code of a SQL type name (GetTypeCode, the reverse of GetSqlType), the anonymous
	/// parameter "?" (IsAnonymousParameter) and the statements of a batch text, each parsed (ParseAll).</summary>
	public static partial class SqlUtilities
	{
		/// <summary>The type code (a System.Data.DbType value) of a SQL type name, without case; a name of no other type is
		/// text (16). UNSIGNED names are read as their signed type.</summary>
		public static int GetTypeCode(string typeName)
		{
			string name = (typeName ?? "").Trim().ToUpperInvariant();
			if (name.StartsWith("UNSIGNED "))
			{
				name = name.Substring("UNSIGNED ".Length).Trim();
			}
			int paren = name.IndexOf('(');
			if (paren > 0)
			{
				name = name.Substring(0, paren).Trim();
			}
			switch (name)
			{
				case "TINYINT": return (int)System.Data.DbType.Byte;
				case "SMALLINT": return (int)System.Data.DbType.Int16;
				case "INT":
				case "INTEGER": return (int)System.Data.DbType.Int32;
				case "BIGINT": return (int)System.Data.DbType.Int64;
				case "BIT":
				case "BOOLEAN": return (int)System.Data.DbType.Boolean;
				case "FLOAT":
				case "REAL": return (int)System.Data.DbType.Single;
				case "DOUBLE": return (int)System.Data.DbType.Double;
				case "DECIMAL":
				case "NUMERIC": return (int)System.Data.DbType.Decimal;
				case "TIMESTAMP":
				case "DATETIME": return (int)System.Data.DbType.DateTime;
				case "DATE": return (int)System.Data.DbType.Date;
				case "TIME": return (int)System.Data.DbType.Time;
				case "BINARY":
				case "VARBINARY": return (int)System.Data.DbType.Binary;
				case "UUID": return (int)System.Data.DbType.Guid;
				default: return (int)System.Data.DbType.String;
			}
		}
	}

	public partial class SqlValueExpression
	{
		/// <summary>Whether the expression is a positional parameter "?", which no name binds.</summary>
		public bool IsAnonymousParameter()
		{
			return "?".Equals(GetParameterName());
		}
	}

	public partial class SqlParser
	{
		/// <summary>The statements of a batch text, split at each ";" outside quotes, brackets and comments, each parsed;
		/// empty statements are skipped.</summary>
		public static SqlParser[] ParseAll(string sql)
		{
			List<SqlParser> parsers = new List<SqlParser>();
			foreach (string statement in SplitStatements(sql ?? ""))
			{
				parsers.Add(new SqlParser(statement));
			}
			return parsers.ToArray();
		}

		private static List<string> SplitStatements(string sql)
		{
			List<string> statements = new List<string>();
			StringBuilder current = new StringBuilder();
			char quote = '\0';
			for (int i = 0; i < sql.Length; i++)
			{
				char c = sql[i];
				if (quote != '\0')
				{
					current.Append(c);
					if (c == quote)
					{
						quote = '\0';
					}
					continue;
				}
				if (c == '\'' || c == '"' || c == '`')
				{
					quote = c;
				}
				else if (c == '[')
				{
					quote = ']';
				}
				else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				{
					int end = sql.IndexOf('\n', i);
					end = end < 0 ? sql.Length : end;
					current.Append(sql, i, end - i);
					i = end - 1;
					continue;
				}
				else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
				{
					int end = sql.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
					end = end < 0 ? sql.Length : end + 2;
					current.Append(sql, i, end - i);
					i = end - 1;
					continue;
				}
				else if (c == ';')
				{
					AddStatement(statements, current.ToString());
					current.Clear();
					continue;
				}
				current.Append(c);
			}
			AddStatement(statements, current.ToString());
			return statements;
		}

		private static void AddStatement(List<string> statements, string statement)
		{
			if (statement.Trim().Length > 0)
			{
				statements.Add(statement.Trim());
			}
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class SqlValueExpression
	{
		/// <summary>A copy of the expression under another parameter name (a stored procedure's parameters bound by name).</summary>
		public SqlValueExpression Clone(string parameterName)
		{
			SqlValueExpression copy = (SqlValueExpression)this.Clone();
			copy.parameterName = parameterName;
			return copy;
		}
	}
}
