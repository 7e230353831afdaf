namespace DataAccess
{
	partial class SyncStore
	{
		// CopyTo: GoogleAnalyticsConnection copies its builder's settings into the connection's properties, as 090's twin
		// (PropertyManagerInternal.nwe) and 089's (InitPropsFromBuilderProps) do; Attach is that copy.
		public void CopyTo(ColumnIndex index) { Attach(index); }
	}
}
