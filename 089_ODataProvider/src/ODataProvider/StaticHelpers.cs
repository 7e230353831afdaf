/*
 * An empty class whose private constructor blocks outside instantiation.
 */
namespace ODataProvider {
	internal class StaticHelpers {
		private StaticHelpers() {
		}
	}
}
