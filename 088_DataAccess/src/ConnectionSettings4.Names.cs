namespace DataAccess
{
	internal partial class ConnectionSettings4
	{
		// SqlModProcessors' culture of the literal values (CultureInfo cultureInfo = ...E()): the settings' one culture.
		public System.Globalization.CultureInfo E() => Culture();
	}
}
