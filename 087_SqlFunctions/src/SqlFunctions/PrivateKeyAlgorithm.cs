/*
 * Base for algorithms that build a KeySigner and a KeyVerifier from KeyParameters. CreateForKey
 * maps the exact, case-sensitive names RSA and DSA to their subclasses, passing keySpec through.
 * Any other name throws, and Create passes a null keySpec.
 */
using System;

namespace SqlFunctions {
	internal abstract class PrivateKeyAlgorithm {
		protected string algorithmName;
		public abstract KeySigner CreateSigner(KeyParameters key);
		public abstract KeyVerifier CreateVerifier(KeyParameters key);
		protected PrivateKeyAlgorithm(string name) {
			algorithmName = name;
		}
		public static PrivateKeyAlgorithm Create(string name) {
			return CreateForKey(name, null);
		}
		public static PrivateKeyAlgorithm CreateForKey(string name, string keySpec) {
			if (name.Equals("RSA")) {
				return new RsaKeyAlgorithm(keySpec);
			}
			if (name.Equals("DSA")) {
				return new DsaKeyAlgorithm(keySpec);
			}
			throw new Exception("Unknown private key algorithm: " + name);
		}
	}
}
