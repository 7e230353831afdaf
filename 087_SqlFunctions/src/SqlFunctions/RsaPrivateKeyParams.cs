/*
 * Holds RSA private-key values on top of the two that KeyPairBase keeps: exponent, the two primes,
 * exponent1, exponent2 and a separate firstKey.
 */
namespace SqlFunctions {
	internal sealed partial class RsaPrivateKeyParams : KeyPairBase {
		private PositiveInteger exponent;
		private PositiveInteger prime1;
		private PositiveInteger prime2;
		private PositiveInteger exponent1;
		private PositiveInteger exponent2;
		/// <summary>
		/// This field and the new GetFirstKey hide the base versions. Through an
		/// RsaPrivateKeyParams reference GetFirstKey returns firstKeyValue, but through a
		/// KeyPairBase reference it returns the base's first.
		/// </summary>
		private PositiveInteger firstKey;
		public RsaPrivateKeyParams(PositiveInteger first, PositiveInteger exponentValue, PositiveInteger second, PositiveInteger prime1Value, PositiveInteger prime2Value, PositiveInteger exponent1Value, PositiveInteger exponent2Value, PositiveInteger firstKeyValue)
			: base(first, second) {
			exponent = exponentValue;
			prime1 = prime1Value;
			prime2 = prime2Value;
			exponent1 = exponent1Value;
			exponent2 = exponent2Value;
			firstKey = firstKeyValue;
		}
		public PositiveInteger GetExponent() {
			return exponent;
		}
		public PositiveInteger GetPrime1() {
			return prime1;
		}
		public PositiveInteger GetPrime2() {
			return prime2;
		}
		public PositiveInteger GetExponent1() {
			return exponent1;
		}
		public PositiveInteger GetExponent2() {
			return exponent2;
		}
		public new PositiveInteger GetFirstKey() {
			return firstKey;
		}
	}
}
