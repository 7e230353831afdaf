namespace DataAccess
{
	internal abstract partial class AssemblyLoader
	{
		// SqliteProvider's parameter prefix (its first character): 087's SqliteDatabaseProvider.GetParameterName2 reads the dialect's ParameterFormat there
		public string GetParameterMarkers() { return ParameterFormat(); }

		// RowWriterBase's check of string values against the target column's size: 087's BulkTransferBase asks the same of its dialect (lS), which
		// 087's short-name pieces read as DataProvider.SupportsNamedParameters (true by default, false only for 087's SQLite dialect, of which 088 holds no descriptor)
		public virtual bool XyQ() { return true; }
	}
}
