using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// What ParameterResolver asks of the shared tokenizer beyond its own members: whether a token is a parameter
	/// marker (@p, :p, ?), and the statement text read since a marked start (089's SqlTokenizer has the twin
	/// GetStatementText/MarkStatementStart). EvdeFen.Sql's SqlTokenizer (EvdeFen.Sql/Core, shared, not partial) skips the
	/// blanks after every token, so its position is past them: the start mark and the end of the text are taken back
	/// over those blanks, so that the text ends with the token just read and the next text starts with the blanks that
	/// followed it. The mark is kept beside the tokenizer, in a weak table, since the class cannot hold it; a
	/// tokenizer never marked starts at 0.
	/// </summary>
	internal static class SqlTokenizerStatement
	{
		private sealed class Mark { public int Start; }

		private static readonly ConditionalWeakTable<SqlTokenizer, Mark> Marks = new ConditionalWeakTable<SqlTokenizer, Mark>();

		public static bool IsParameter(this SqlToken token)
		{
			return token != null && token.Kind == TokenKind.Parameter;
		}

		/// <summary>The text from the marked start to the end of the token just read (the blanks after it left out).</summary>
		public static string GetStatementText(this SqlTokenizer tokenizer)
		{
			string sql = tokenizer.GetSql();
			int start = Marks.GetOrCreateValue(tokenizer).Start;
			int end = BackOverBlanks(sql, tokenizer.CurrentPosition(), start);
			return sql.Substring(start, end - start);
		}

		/// <summary>Marks the start of the next text at the end of the token just read.</summary>
		public static void MarkStart(this SqlTokenizer tokenizer)
		{
			Mark mark = Marks.GetOrCreateValue(tokenizer);
			mark.Start = BackOverBlanks(tokenizer.GetSql(), tokenizer.CurrentPosition(), mark.Start);
		}

		private static int BackOverBlanks(string sql, int position, int floor)
		{
			int end = System.Math.Min(position, sql.Length);
			while (end > floor && char.IsWhiteSpace(sql[end - 1]))
			{
				end--;
			}
			return end;
		}
	}
}
