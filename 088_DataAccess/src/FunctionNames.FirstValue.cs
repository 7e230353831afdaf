namespace DataAccess
{
	internal abstract partial class FunctionNames
	{
		// FunctionColumn hands this name a FirstValueAccumulator, which joins the values with the separator argument
		// (ConcatAccumulator.AppendValue): STRING_AGG, the one aggregate name its dispatch names no other way.
		public static string FirstValue => StringAggName;
	}
}
