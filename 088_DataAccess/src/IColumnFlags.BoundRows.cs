namespace DataAccess
{
	internal partial interface IColumnFlags
	{
		// FunctionColumn's: the row list its arguments were last bound to (the current group's state)
		IRowList GetLastArguments();
	}

	internal static class IColumnFlagsNames
	{
		// GetLastArguments under the name DistinctColumn reads its parent's current grouping key by
		public static IRowList Xv(this IColumnFlags flags) { return flags.GetLastArguments(); }
	}
}
