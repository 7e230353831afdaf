/*
 * SUM aggregate whose result type is derived from the column code.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SumFunction2 : CountMarker
	{
		public SumFunction2() : base(CountMarker.SumName)
		{
		}
		
		protected override IFunctionArg CreateDynamicArg(IFunctionArg[] args)
		{
			ColumnInfo column = args[0].GetDynamicBinding();
			if (column == null)
			{
				return null;
			}
			int dataType;
			// Code 2 becomes 11, codes 10 and 11 both become 12, and any other code such as 7
			// passes through unchanged; a missing binding has already returned null.
			switch (column.GetDataType())
			{
				case 2:
					dataType = 11;
					break;
				case 10:
				case 11:
					dataType = 12;
					break;
				default:
					dataType = column.GetDataType();
					break;
			}
			return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, column.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}
	}
}
