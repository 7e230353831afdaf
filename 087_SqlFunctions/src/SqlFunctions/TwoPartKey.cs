/*
 * Stores a primary and a secondary PositiveInteger as KeyParameters; both are fixed at
 * construction and only read through the getters.
 */
namespace SqlFunctions {
	internal sealed partial class TwoPartKey : KeyParameters {
		private PositiveInteger primary;
		private PositiveInteger secondary;
		public TwoPartKey(PositiveInteger primaryValue, PositiveInteger secondaryValue) {
			primary = primaryValue;
			secondary = secondaryValue;
		}
		public PositiveInteger GetPrimary() {
			return primary;
		}
		public PositiveInteger GetSecondary() {
			return secondary;
		}
	}
}
