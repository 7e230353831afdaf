/*
 * Base for AVG and the other numeric aggregates. It overrides only the result type of the dynamic
 * argument, keeping the column's size.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class NumericAggregateFunction : CountMarker
	{
		public NumericAggregateFunction() : base(CountMarker.AvgName)
		{
		}
		
		protected NumericAggregateFunction(string functionName) : base(functionName)
		{
		}
		
		protected override IFunctionArg CreateDynamicArg(IFunctionArg[] args)
		{
			ColumnInfo column = args[0].GetDynamicBinding();
			if (column == null)
			{
				return null;
			}
			int dataType = column.GetDataType();
			// Code 7 is kept and every other code becomes 8; for example, a column with code 11
			// yields 8.
			if (dataType != 7)
			{
				dataType = 8;
			}
			return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, column.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}
	}
}
