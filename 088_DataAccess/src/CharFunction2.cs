/*
 * Converts one integer argument in the range 0..255 to the matching one-character string, so "65"
 * gives "A".
 */
using System;

namespace DataAccess {
	internal class CharFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw new ProviderException("CHAR", ErrorFactory.Y(
				                    "You must set one parameter."));
			}
			// A null argument yields a one-character string holding the NUL character, not null.
			if (args[0] == null) {
				return "\0";
			}

			var code = -1;
			// Text that int.Parse cannot read leaves code at -1, so it fails the range check below
			// and the method returns null.
			try {
				code = int.Parse(args[0]);
			} catch (Exception) {
			}

			if (code >= 0 && code <= 255) {
				return "" + (char)(code);
			}
			return null;
		}
	}
}
