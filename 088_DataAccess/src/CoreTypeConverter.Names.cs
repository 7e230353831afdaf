namespace DataAccess
{
	internal partial class CoreTypeConverter
	{
		/// <summary>A value as the text that stands for it in a rewritten statement (the sub-query value lists of RowListSubQuery,
		/// ValueListSubQuery and ValueSet.cs): FormatForOutput, as 087's twin of the value list calls ConnectionTypeConverter.FormatObject
		/// at the same place.</summary>
		public string FormatValue(object value) { return FormatForOutput(value); }
	}
}
