namespace DataAccess
{
	internal partial class SessionContext
	{
		/// <summary>The type codes that ValueSet, ValueList, FormulaColumnWrapper and AggregateViewRule read here: ColumnValueHelper's.</summary>
		internal static class DataTypeCodes
		{
			// 087's RowSet.GetCount: a set of values has the Null type code
			public static readonly ColumnValueHelper.DataTypeCodes Multiple = ColumnValueHelper.DataTypeCodes.Null;
			// 087's QueryNode.GetNewId and SqlFunctions.Ensure: a list or an empty wrapper has the Null type code
			public static readonly ColumnValueHelper.DataTypeCodes acm = ColumnValueHelper.DataTypeCodes.Null;
			// 087's SqlFunctions.RewritersAndRowBuffers.cs filter rows: the function applies to String boundary columns
			public static readonly ColumnValueHelper.DataTypeCodes B = ColumnValueHelper.DataTypeCodes.Text;
		}
	}

	internal static class DataTypeCodesNames
	{
		// GetCode under the name ValueList, FormulaColumnWrapper and AggregateViewRule call it by
		public static int Y(this ColumnValueHelper.DataTypeCodes code) { return code.GetCode(); }
	}
}
