/*
 * Holds one shared ASCII Encoding instance, and the constructor does nothing.
 */
using System.Text;

namespace DataAccess {
internal class AsciiText {
	private static readonly Encoding asciiEncoding = Encoding.ASCII;

	public AsciiText() {
	}
}
}
