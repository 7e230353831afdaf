namespace DataAccess
{
	/// <summary>
	/// The checks that the SQL functions over FunctionBase (src/SqR.cs, now partial) call, as 087's SqlFunctionBase
	/// (087_SqlFunctions/src/SqlFunctions/SqlFunctionBase.cs) holds them under readable names: f ValidateArgCount (the
	/// number of arguments against the function's minimum and maximum), n IsNullValue (null or a SQL NULL), i
	/// NullIfNotFinite (a result that is no finite number is null), U GetBoolDbOption (a flag of the connection's options,
	/// else the default), x the shared value converter (087's Converter; 088's own is ValueConverterAdapter, as
	/// ComparisonEvaluator holds it).
	/// </summary>
	internal abstract partial class FunctionBase
	{
		protected static ValueConverterAdapter x = new ValueConverterAdapter();
	}
}
