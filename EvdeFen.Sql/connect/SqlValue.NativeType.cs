namespace EvdeFen.Sql
{
	public partial class SqlValue
	{
		private ResultDataType resultDataType;

		/// <summary>A value with the native type of the source that made it (a CAST's result), which then wins over the
		/// sizes computed from its data type (087's ValueFormula).</summary>
		public SqlValue(int dataType, object value, SourceDataTimeFormats formats, ResultDataType nativeDataType) : this(dataType, value, formats)
		{
			resultDataType = nativeDataType;
		}

		/// <summary>The native type given with the value, else null.</summary>
		public ResultDataType GetResultDataType()
		{
			return resultDataType;
		}
	}
}
