namespace DataAccess
{
	internal partial class SessionContext
	{
		/// <summary>The type codes of row items (IRowItem.GetHashPart) under the names their callers read them by: ColumnValueHelper's codes.</summary>
		internal sealed class DataTypeCodes
		{
			private readonly ColumnValueHelper.DataTypeCodes code;

			private DataTypeCodes(ColumnValueHelper.DataTypeCodes code) { this.code = code; }

			public int Y() { return code.GetCode(); }

			public int GetCode() { return code.GetCode(); }

			// FormulaColumnWrapper's expression that holds no value: the Null code
			public static readonly DataTypeCodes acm = new DataTypeCodes(ColumnValueHelper.DataTypeCodes.Null);
		}
	}

	internal partial class ByteBuilder
	{
		// 090's ByteBuffer2.i(string) (DataAccess.2's DNS record text): the text appended in the builder's charset
		public void U(string text) { l(text); }
	}
}
