namespace DataAccess
{
	internal partial class ResultSetState
	{
		// DataAccess.DataAccessBase's NotifyTableChanged under Store's short name: the changed table, the batch id, its rows and the affected count kept as the last results
		public void x(EvdeFen.Sql.SqlTable table, string name, ItemList2<ConnectionProperties2> results, int index) { Store(table, name, results, index); }
	}
}
