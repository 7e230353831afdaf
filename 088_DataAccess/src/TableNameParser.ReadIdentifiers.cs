using EvdeFen.Sql;

namespace DataAccess
{
	internal static partial class TableNameParser
	{
		// 089's ExpressionChecker.ReadIdentifiers: the dotted identifiers that the text starts with (a procedure named by its identifiers)
		public static SqlCollection<string> E(SqlTokenizer tokenizer)
		{
			SqlCollection<string> names = new SqlCollection<string>();
			names.Add(tokenizer.NextIdentifier().Value);
			while (tokenizer.LookaheadToken2().Equals(SqlToken.Dot))
			{
				tokenizer.NextToken();
				names.Add(tokenizer.NextIdentifier().Value);
			}
			return names;
		}

		// 089's ExpressionChecker.ToTable: the last identifier the name, the one before the schema, the rest joined by dots the catalog
		public static SqlTable x(SqlCollection<string> names)
		{
			int n = names.Count;
			string schema = n > 1 ? names[n - 2] : null;
			string catalog = n > 2 ? string.Join(".", names.GetRange(0, n - 2)) : null;
			return new SqlTable(catalog, schema, names[n - 1]);
		}
	}
}
