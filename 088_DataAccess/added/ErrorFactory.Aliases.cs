// The SQL functions and the aggregate binder call the driver's error builders under the name ErrorFactory3, with E for
// the message alone (087's ErrorMessages.FormatMessage, as ErrorFactory.a gives it): one class under both names.
global using ErrorFactory3 = DataAccess.ErrorFactory;

namespace DataAccess
{
	internal static partial class ErrorFactory
	{
		public static string E(string message, params object[] args) { return a(message, args); }
	}
}
