/*
 * Declares an empty class holding just a no-argument constructor.
 */
namespace DataAccess {
internal class WriterConfig {
	public WriterConfig() {
	}
}
}
