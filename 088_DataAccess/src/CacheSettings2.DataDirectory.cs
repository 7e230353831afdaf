namespace DataAccess
{
	internal partial class CacheSettings2
	{
		// BulkRowsTable.ResolveTable: "other suffixes ... use the session state's access", the local access this class holds.
		public PseudoTableMetadataAccess i() => GetLocalAccess();
		// ReplicateStatusTable's sync status file lies in this directory; 087's twin reads its working directory there:
		// the configured location, else the process's current directory.
		public string GetDataDirectory()
		{
			string location = GetCacheLocation();
			return StringUtil.IsNullOrEmpty(location) ? System.IO.Directory.GetCurrentDirectory() : location;
		}
	}
}
