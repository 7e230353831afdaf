/*
 * Holds two PositiveInteger values as KeyParameters; both are set once in the constructor and
 * returned unchanged by the getters.
 */
namespace SqlFunctions {
	internal partial class KeyPairBase : KeyParameters {
		private PositiveInteger firstKey;
		private PositiveInteger secondKey;
		public KeyPairBase(PositiveInteger first, PositiveInteger second) {
			firstKey = first;
			secondKey = second;
		}
		public PositiveInteger GetFirstKey() {
			return firstKey;
		}
		public PositiveInteger GetSecondKey() {
			return secondKey;
		}
	}
}
