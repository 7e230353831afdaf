namespace DataAccess
{
	internal partial class ConnectionSettings4
	{
		// The executors' query passthrough test (QueryExecutionBase, QueryExecutor3): 087's zJD asks Settings.qx() at the same
		// places, its ConnectionSettings' QueryPassthrough.
		public bool i() => QueryPassthrough();

		// SqlModProcessors' culture of the literal values (CultureInfo cultureInfo = ...E()): the settings' one culture.
		public System.Globalization.CultureInfo E() => Culture();
	}
}
