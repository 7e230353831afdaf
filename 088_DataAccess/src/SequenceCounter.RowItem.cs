namespace DataAccess
{
	/// <summary>
	/// The counter as a row value, as 087's CountingValue is a DataValue2 (088's TypedValue): SqlHelpers' window column keeps
	/// it in its rows, reads it with a cast and puts it back with ReplaceAt (the same members as SequenceCounter.cs's, with CloneCounter).
	/// </summary>
	internal abstract partial class SequenceCounter : IRowItem
	{
		// 087's DataValue2.StoreConverted: kept by no counter
		public void SetOriginalValue(object value) { }
		// 087's DataValue2.Compare over the current value
		public int CompareTo(IRowItem other, IQueryContext context) { return new TypedValue(GetValue()).CompareTo(other, context); }
		// 087's DataValue2.GetTypeCode: the type code of the current value
		public int GetHashPart() { return new TypedValue(GetValue()).GetHashPart(); }
		// 087's CountingValue: base(value, -99, false), the format code -99
		public int GetLength() { return -99; }
		// 089's Ay.N (GroupedFormulaColumn, SqlHelpers' twin): a copy of the state, so later rows do not change the rows already given
		public SequenceCounter CloneCounter() { return CreateInstance(); }
	}
}
