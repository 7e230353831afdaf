namespace DataAccess
{
	internal partial class SessionContext
	{
		/// <summary>The row values' type codes (ColumnValueHelper.DataTypeCodes) under the names their readers use (the same as ga15b's and ga15c's).</summary>
		internal static class DataTypeCodes
		{
			// FormulaColumnWrapper's expression that holds no value: the Null code
			public static readonly ColumnValueHelper.DataTypeCodes acm = ColumnValueHelper.DataTypeCodes.Null;
		}
	}

	internal static class DataTypeCodesNames
	{
		// DataTypeCodes.GetCode under the name the callers read
		public static int Y(this ColumnValueHelper.DataTypeCodes code) => code.GetCode();
	}

	internal partial class ByteBuilder
	{
		// 090's ByteBuffer2.i(string) (DataAccess.2's DNS record text): the text appended in the builder's charset
		public void U(string text) { l(text); }
	}
}
