namespace DataAccess
{
	internal partial class SessionContext
	{
		/// <summary>
		/// The row values' type codes (ColumnValueHelper.DataTypeCodes, 087's DataValue.DataType) under the names the lists,
		/// sets and rewriters read them by, each after its twin at the same place in 087: acm, a value list's or an unset
		/// value's code, and Multiple, a value set's, are Null (QueryNode, SqlFunctions.cs, RowSet); B, the text code that
		/// AggregateViewRule compares a boundary's type with, is String (SqlFunctions.3.cs).
		/// </summary>
		internal static class DataTypeCodes
		{
			public static readonly ColumnValueHelper.DataTypeCodes acm = ColumnValueHelper.DataTypeCodes.Null;
			public static readonly ColumnValueHelper.DataTypeCodes Multiple = ColumnValueHelper.DataTypeCodes.Null;
			public static readonly ColumnValueHelper.DataTypeCodes B = ColumnValueHelper.DataTypeCodes.Text;
		}
	}

	internal static class DataTypeCodesNames
	{
		// DataTypeCodes.GetCode under the name the callers read
		public static int Y(this ColumnValueHelper.DataTypeCodes code) => code.GetCode();
	}
}
