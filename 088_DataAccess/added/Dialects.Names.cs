global using DialectUtilities = SqlFunctions.DialectUtilities;
using EvdeFen.Sql;
using SqlFunctions;

namespace DataAccess
{
	// The engine's dialect helpers under the names that 088's dialects call; 087's twins of the same dialects (Db2Dialect,
	// SqlStandardDialect, evdefen.net.dll.cs's PostgreSQL dialect) call them as QuoteHelper.j, AliasHelper.Rm/RR/RJ/Rt, hDA.n
	// and token kind 0. DialectUtilities is the engine's (SqlFunctions), as 087's dialects import it.

	/// <summary>An identifier with the close quote of the rebuild options doubled (QuoteHelper.j).</summary>
	internal static partial class IdentifierQuoter
	{
		public static string J(string name, RebuildOptions options) { return QuoteHelper.j(name, options); }
	}

	internal static partial class TableNameParser
	{
		/// <summary>The table named next: catalog, schema and name (AliasHelper.Rm).</summary>
		public static SqlTable iY(SqlTokenizer tokenizer, Dialect dialect) { return AliasHelper.Rm(tokenizer, dialect); }
		/// <summary>A constraint's name read as a table name (AliasHelper.RR).</summary>
		public static SqlTable b(SqlTokenizer tokenizer, Dialect dialect) { return AliasHelper.RR(tokenizer, dialect); }
		/// <summary>A PRIMARY KEY, UNIQUE, CHECK or FOREIGN KEY constraint (AliasHelper.RJ).</summary>
		public static TableConstraint iH(SqlTokenizer tokenizer, SqlStatement statement) { return AliasHelper.RJ(tokenizer, statement); }
		/// <summary>A column named next (AliasHelper.Rt).</summary>
		public static SqlGeneralColumn iN(SqlTokenizer tokenizer, Dialect dialect) { return AliasHelper.Rt(tokenizer, dialect); }
	}

	/// <summary>The text of a syntax error with its arguments put in (hDA.n).</summary>
	internal static partial class SqlErrors
	{
		public static string w(string text, params object[] args) { return hDA.n(text, args); }
	}

	internal static class SqlTokenKinds
	{
		extension(SqlToken)
		{
			/// <summary>The kind of a word token, an identifier or unquoted name (kind 0, as 087's twin tests it).</summary>
			public static TokenKind KIND_WORD => TokenKind.Identifier;
		}
	}
}
