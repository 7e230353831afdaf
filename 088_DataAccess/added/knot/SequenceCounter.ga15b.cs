namespace DataAccess
{
	/// <summary>
	/// The counter as a row value, as 087's CountingValue is a DataValue2 (088's TypedValue, type code -99): the aggregates
	/// hand it back as their row item (FormulaColumn's map, FunctionColumn's MIN/MAX compare it with the row's value).
	/// </summary>
	internal abstract partial class SequenceCounter : IRowItem
	{
		// 087's DataValue2.StoreConverted (ColumnValueHelper.SetOriginalValue): kept by no counter
		public void SetOriginalValue(object value) { }
		// 087's DataValue2.Compare over the current value
		public int CompareTo(IRowItem other, IQueryContext context) { return new TypedValue(GetValue()).CompareTo(other, context); }
		// 087's DataValue2.GetTypeCode: the type code of the current value
		public int GetHashPart() { return new TypedValue(GetValue()).GetHashPart(); }
		// 087's CountingValue: base(value, -99, false), the format code -99
		public int GetLength() { return -99; }
	}
}
