namespace DataAccess
{
	/// <summary>The aggregate and window names under the short forms SelectBinder's two sets hold: its aggregate list runs in
	/// the order of 087's SelectPlanner.IsAggregateName (AVG, MEDIAN, COUNT, COUNT_BIG, MIN, MAX, SUM, VAR, STDEV, STDEVP, VARP,
	/// n being COUNT as SelectRewriter2 shows) with STRING_AGG last, the one it leaves out of the window set; that set adds the
	/// five window names in their declared order.</summary>
	internal abstract partial class FunctionNames
	{
		public static string a => AverageName;
		public static string q => MedianName;
		public static string C => CountBigName;
		public static string k => MinName;
		public static string L => MaxName;
		public static string r => SumName;
		public static new string f => VarianceName;
		public static string g => StdDevName;
		public static string y => StdDevPopName;
		public static string w => VariancePopName;
		public static new string i => StringAggName;
		public static string M => RankName;
		public static string T => DenseRankName;
		public static string v => RowNumberName;
		public static string u => NTileName;
		public static string h => PercentRankName;
	}
}
