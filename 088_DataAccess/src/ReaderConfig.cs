/*
 * Declares an empty class with only a no-argument constructor.
 */
namespace DataAccess {
internal class ReaderConfig {
	public ReaderConfig() {
	}
}
}
