namespace DataAccess
{
	/// <summary>The aggregate and window function names under the short forms FunctionColumn and the planner compare with.</summary>
	internal abstract partial class FunctionNames
	{
		public static string Avg => AverageName;
		public static string Count => CountName;
		public static string CountBig => CountBigName;
		public static string Max => MaxName;
		public static string Min => MinName;
		public static string Median => MedianName;
		public static string StDev => StdDevName;
		public static string StDevP => StdDevPopName;
		public static string Sum => SumName;
		public static string Var => VarianceName;
		public static string VarP => VariancePopName;
		public static string Rank => RankName;
		public static string DenseRank => DenseRankName;
		public static string RowNumber => RowNumberName;
		public static string Ntile => NTileName;
		public static string PercentRank => PercentRankName;

		// COUNT under the short name that the pivot rewrite compares a value column's function with (SelectRewriter2's
		// separate COUNT aggregation tag).
		public static new string n => CountName;
	}
}
