using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The option of a SELECT that WildcardExpander (SqlModProcessors.Wildcards.cs) carries over to the statement it rebuilds: the
	/// engine's SqlSelectStatement holds none, so it is kept beside the statement (none until one is set).
	/// </summary>
	internal static class SqlSelectStatementOptions
	{
		private static readonly ConditionalWeakTable<SqlSelectStatement, object> options = new ConditionalWeakTable<SqlSelectStatement, object>();

		public static object GetOption(this SqlSelectStatement statement)
		{
			object option;
			return options.TryGetValue(statement, out option) ? option : null;
		}

		public static void SetOption(this SqlSelectStatement statement, object option)
		{
			options.Remove(statement);
			if (option != null)
			{
				options.Add(statement, option);
			}
		}
	}
}
