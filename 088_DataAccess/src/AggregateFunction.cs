/*
 * Declares the SQL aggregate and window functions that the query layer prepares but does not
 * compute itself. FunctionNames holds their SQL names and the shared Prepare logic: it requires
 * exactly one argument, then asks GetDynamicArg for result metadata built from the argument's
 * column binding. If there is no column binding, it falls back to the argument's static value, or
 * to a SQL null value. The subclasses only pass a name, and in some cases a fixed data type, or
 * they override GetDynamicArg to change the result type. Evaluate returns null for all of them,
 * and they all report themselves as server-side, grouping-required aggregates.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal abstract partial class FunctionNames : FunctionBase
	{
		/// <summary>
		/// SQL keywords that the constructors of the subclasses below pass to the base as the
		/// function name.
		/// </summary>
		public static string AverageName = "AVG";

		public static string StdDevName = "STDEV";

		public static string StdDevPopName = "STDEVP";

		public static string VarianceName = "VAR";

		public static string VariancePopName = "VARP";

		public static string MedianName = "MEDIAN";

		public static string SumName = "SUM";

		public static string MaxName = "MAX";

		public static string MinName = "MIN";

		public static string CountName = "COUNT";

		public static string CountBigName = "COUNT_BIG";

		public static string StringAggName = "STRING_AGG";

		public static string RankName = "RANK";

		public static string DenseRankName = "DENSE_RANK";

		public static string RowNumberName = "ROW_NUMBER";

		public static string NTileName = "NTILE";

		public static string PercentRankName = "PERCENT_RANK";

		/// <summary>
		/// The trailing 1, 1 fix the argument count for every aggregate here, which matches the
		/// check in Prepare.
		/// </summary>
		protected FunctionNames(string name, int dataType)
			: base(name, dataType, 1, 1)
		{
		}

		/// <summary>
		/// Min, Max, Sum and the numeric aggregates use this constructor, so their result type
		/// comes from GetDynamicArg.
		/// </summary>
		protected FunctionNames(string name)
			: base(name, -99, 1, 1)
		{
		}

		/// <summary>
		/// Copies the argument column's data type and size into new metadata, labelled with the
		/// function name. For example, MAX over a column gets that column's type. It returns null
		/// when the argument has no column binding, so Prepare takes its static path.
		/// </summary>
		protected virtual IFunctionArg GetDynamicArg(IFunctionArg[] args)
		{
			ColumnInfo columnInfo = args[0].GetDynamicBinding();
			if (columnInfo == null)
			{
				return null;
			}
			return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), columnInfo.GetDataType(), 0, columnInfo.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public override bool IsGroupingRequired()
		{
			return true;
		}

		/// <summary>
		/// No value is produced in process, because every class here reports IsServerSideFunction
		/// as true.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return null;
		}

		public override bool IsServerSideFunction()
		{
			return true;
		}

		public override bool IsAggregateFunction()
		{
			return true;
		}

		/// <summary>
		/// Any count other than one throws, so COUNT(a, b) fails here. A column binding always wins
		/// over a static value.
		/// </summary>
		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			if (args.Length != 1)
			{
				throw new Exception("Wrong list of parameters in the aggregate function " + GetName());
			}
			IFunctionArg functionArg = GetDynamicArg(args);
			if (functionArg != null)
			{
				return functionArg;
			}
			// A missing static value becomes the SQL null instance, so a CastFunctionArg is always
			// returned.
			SqlValue sqlValue = args[0].GetStaticBinding();
			if (sqlValue == null)
			{
				sqlValue = SqlValue.GetNullValueInstance();
			}
			return new CastFunctionArg(null, sqlValue);
		}
	}
	/// <summary>
	/// By the type codes GetValueAsObject uses, 11 is int here and 12 is long for COUNT_BIG.
	/// </summary>
	internal sealed class CountFunction2 : FunctionNames
	{
		public CountFunction2()
			: base(FunctionNames.CountName, 11)
		{
		}
	}
	internal sealed class CountBigFunction2 : FunctionNames
	{
		public CountBigFunction2()
			: base(FunctionNames.CountBigName, 12)
		{
		}
	}
	internal sealed class SumFunction2 : FunctionNames
	{
		public SumFunction2()
			: base(FunctionNames.SumName)
		{
		}

		/// <summary>
		/// Widens small integer columns so the sum has room to grow. Code 2 (byte) becomes 11
		/// (int), and 10 (short) or 11 (int) becomes 12 (long). For example, SUM over a short
		/// column yields long metadata. Any other type is kept as it is.
		/// </summary>
		protected override IFunctionArg GetDynamicArg(IFunctionArg[] args)
		{
			ColumnInfo columnInfo = args[0].GetDynamicBinding();
			if (columnInfo == null)
			{
				return null;
			}
			int num = columnInfo.GetDataType();
			if (num == 2)
			{
				num = 11;
			}
			else if (num == 10 || num == 11)
			{
				num = 12;
			}
			return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), num, 0, columnInfo.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}
	}
	internal class NumericAggregateFunction : FunctionNames
	{
		public NumericAggregateFunction()
			: base(FunctionNames.AverageName)
		{
		}

		protected NumericAggregateFunction(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Every column type except 7 becomes 8, which GetValueAsObject reads as a double. Type 7,
		/// the code GetValueAsDecimal passes when it parses strings, is kept, so AVG over a decimal
		/// stays decimal.
		/// </summary>
		protected override IFunctionArg GetDynamicArg(IFunctionArg[] args)
		{
			ColumnInfo columnInfo = args[0].GetDynamicBinding();
			if (columnInfo == null)
			{
				return null;
			}
			int num = columnInfo.GetDataType();
			if (num != 7)
			{
				num = 8;
			}
			return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), num, 0, columnInfo.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}
	}
	internal sealed class MedianFunction : NumericAggregateFunction
	{
		public MedianFunction()
			: base(FunctionNames.MedianName)
		{
		}
	}
	internal sealed class StdDevFunction : NumericAggregateFunction
	{
		public StdDevFunction()
			: base(FunctionNames.StdDevName)
		{
		}
	}
	internal sealed class StdDevPopulationFunction : NumericAggregateFunction
	{
		public StdDevPopulationFunction()
			: base(FunctionNames.StdDevPopName)
		{
		}
	}
	internal sealed class VarianceFunction : NumericAggregateFunction
	{
		internal static char[] Delimiters;

		public VarianceFunction()
			: base(FunctionNames.VarianceName)
		{
		}
	}
	internal sealed class VariancePopulationFunction : NumericAggregateFunction
	{
		public VariancePopulationFunction()
			: base(FunctionNames.VariancePopName)
		{
		}
	}
	internal sealed class MinFunction2 : FunctionNames
	{
		public MinFunction2()
			: base(FunctionNames.MinName)
		{
		}
	}
	internal sealed class MaxFunction2 : FunctionNames
	{
		public MaxFunction2()
			: base(FunctionNames.MaxName)
		{
		}
	}
	/// <summary>
	/// Code 16 is the string type in GetValueAsObject.
	/// </summary>
	internal sealed class StringAggFunction2 : FunctionNames
	{
		public StringAggFunction2()
			: base(FunctionNames.StringAggName, 16)
		{
		}
	}
	/// <summary>
	/// The ranking functions below share the same one-argument Prepare and a fixed long type (12).
	/// PERCENT_RANK uses 8, the double type.
	/// </summary>
	internal sealed class RankFunction : FunctionNames
	{
		public RankFunction()
			: base(FunctionNames.RankName, 12)
		{
		}
	}
	internal sealed class DenseRankFunction : FunctionNames
	{
		public DenseRankFunction()
			: base(FunctionNames.DenseRankName, 12)
		{
		}
	}
	internal sealed class RowNumberWindowFunction : FunctionNames
	{
		public RowNumberWindowFunction()
			: base(FunctionNames.RowNumberName, 12)
		{
		}
	}
	internal sealed class NTileFunction : FunctionNames
	{
		public NTileFunction()
			: base(FunctionNames.NTileName, 12)
		{
		}
	}
	internal sealed class PercentRankFunction : FunctionNames
	{
		public PercentRankFunction()
			: base(FunctionNames.PercentRankName, 8)
		{
		}
	}
}
