namespace SqlFunctions
{
	public static partial class AliasHelper
	{
		/// <summary>Whether an alias is missing (null or empty), as 089's ExpressionChecker.H tells it.</summary>
		public static bool v(string alias)
		{
			return string.IsNullOrEmpty(alias);
		}
	}
}
