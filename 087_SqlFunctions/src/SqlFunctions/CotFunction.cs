namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Returns the trigonometric cotangent of the specified angle in radians.
	/// </summary>
	internal class CotFunction : FunctionBase, TableLoader {

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by "
				+ "float_expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' "
				+ "desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent "
				+ "of the angle in radians.' xs:type='double'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The trigonometric cotangent of the angle in radians.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length < 1) {
				throw LocalizedMessages.CreateException("COT", "You must set one parameter.", System.Array.Empty<object>());
			}
			double[] dAngle = new double[1];
			if (!NumericHelper.TryParseDouble(strParams[0], dAngle)) {
				NumericHelper.ThrowCastToNumber("COT", strParams[0]);
			}
			return "" + (Math.Cos(dAngle[0]) / Math.Sin(dAngle[0]));
		}
	}
}
