/*
 * Holds a single text field that starts as an empty string.
 */
namespace SqlFunctions {
	internal sealed class SessionState {
		public SessionState() {
		}

		internal string Text = "";
	}
}
