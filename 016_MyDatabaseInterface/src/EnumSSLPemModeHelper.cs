/*
 * Converts each of the four EnumSSLMode values to its mode string and throws
 * ArgumentOutOfRangeException for any other value. PossibleSSLMode builds a new array of those
 * four values on every read.
 */
using System;
using MyCore.FW.Attributes;
using MyDatabase.Interface.Attribute;
using MyTranslation.FW;

namespace MyDatabase.Interface {
	public static class EnumSSLPemModeHelper {
		internal static string GetPemMode(this EnumSSLMode sslmode) {
			switch (sslmode) {
				case EnumSSLMode.None: return "Disable";
				case EnumSSLMode.Required: return "Require";
				case EnumSSLMode.VerifyCA: return "VerifyCA";
				case EnumSSLMode.VerifyFull: return "VerifyFull";
				default: throw new ArgumentOutOfRangeException(nameof(sslmode), sslmode, null);
			}
		}

		public static EnumSSLMode[] PossibleSSLMode => new[] { EnumSSLMode.None, EnumSSLMode.Required, EnumSSLMode.VerifyCA, EnumSSLMode.VerifyFull };

	}
}
