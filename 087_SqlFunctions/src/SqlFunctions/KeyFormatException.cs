/*
 * ProviderException whose first constructor argument is always empty, carrying only the message.
 */
namespace SqlFunctions {
	internal class KeyFormatException : ProviderException {
		public KeyFormatException(string message) : base("", message) { }
	}
}
