/*
 * Keeps a private pair separator, initially "=", and a private prefix string.
 */
namespace DataAccess {
internal class PairSettings {
	private string separator = "=";

	private string prefix = "";

	internal PairSettings() {
	}
}
}
