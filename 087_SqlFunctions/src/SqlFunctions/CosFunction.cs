namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Returns the trigonometric cosine of the specified angle in radians and in the specified expression.
	/// </summary>
	internal class CosFunction : FunctionBase, TableLoader {

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the "
				+ "specified expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' "
				+ "desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine "
				+ "of the angle.' xs:type='double'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The trigonometric cosine of the specified angle in radians.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length < 1) {
				throw LocalizedMessages.CreateException("COS", "You must set one parameter.", System.Array.Empty<object>());
			}
			double[] dAngle = new double[1];
			if (!NumericHelper.TryParseDouble(strParams[0], dAngle)) {
				NumericHelper.ThrowCastToNumber("COS", strParams[0]);
			}
			return "" + Math.Cos(dAngle[0]);
		}
	}
}
