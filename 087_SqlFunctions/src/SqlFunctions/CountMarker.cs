/*
 * Shared base for the aggregate functions, holding their SQL names and working out the argument
 * each returns during Prepare. Prepare requires exactly one argument and first calls
 * CreateDynamicArg, which builds new metadata named after the function and copies the bound
 * column's type and size. Subclasses override CreateDynamicArg to change that result type. With no
 * column binding it falls back to the argument's static value. Evaluate returns null, and the
 * class reports itself as aggregate, row-dependent and server-side.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract partial class CountMarker : SqlFunctionBase
	{
		public static string AvgName = "AVG";
		
		public static string StdevName = "STDEV";
		
		public static string StdevpName = "STDEVP";
		
		public static string VarName = "VAR";
		
		public static string VarpName = "VARP";
		
		public static string MedianName = "MEDIAN";
		
		public static string SumName = "SUM";
		
		public static string MaxName = "MAX";
		
		public static string MinName = "MIN";
		
		public static string CountName = "COUNT";
		public static string CountBigName = "COUNT_BIG";
		
		protected CountMarker(string functionName, int dataType) : base(functionName, dataType, 1, 1)
		{
		}
		
		/// <summary>
		/// Used by aggregates whose result type comes only from the column; -99 is passed in place
		/// of a fixed type code.
		/// </summary>
		protected CountMarker(string functionName) : base(functionName, -99, 1, 1)
		{
		}
		
		protected virtual IFunctionArg CreateDynamicArg(IFunctionArg[] args)
		{
			ColumnInfo column = args[0].GetDynamicBinding();
			if (column == null)
			{
				// Null here tells Prepare to use the static binding instead.
				return null;
			}
			return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), column.GetDataType(), 0, column.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}
		
		public override bool IsRowDependent()
		{
			return true;
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return (null);
		}
		
		public override bool IsServerSideFunction()
		{
			return true;
		}
		
		public override bool IsAggregateFunction()
		{
			return true;
		}
		
		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			if (args.Length != 1)
			{
				// For example, COUNT(a, b) or an empty argument list throws before any binding is
				// read.
				throw new System.Exception("Wrong list of parameters in the aggregate function " + GetName());
			}
			IFunctionArg dynamicArg = CreateDynamicArg(args);
			if (dynamicArg != null)
			{
				return dynamicArg;
			}
			SqlValue staticValue = args[0].GetStaticBinding();
			if (staticValue == null)
			{
				// A missing static binding becomes SqlValue's null value instance rather than a
				// null reference.
				staticValue = SqlValue.GetNullValueInstance();
			}
			return new FunctionArgument(null, staticValue);
		}
	}
}
