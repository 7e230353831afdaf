namespace DataAccess
{
	/// <summary>
	/// The checks that the SQL functions over FunctionBase (src/FunctionBase.cs) call, as 087's SqlFunctionBase
	/// (087_SqlFunctions/src/SqlFunctions/SqlFunctionBase.cs) holds them under readable names (f, ValidateArgCount, and n, IsNullValue (null or a SQL NULL),
	/// are in the build: added/FunctionBase.Checks.cs): i
	/// NullIfNotFinite (a result that is no finite number is null), U GetBoolDbOption (a flag of the connection's options,
	/// else the default), x the shared value converter (087's Converter; 088's own is ValueConverterAdapter, as
	/// ComparisonEvaluator holds it).
	/// </summary>
	internal abstract partial class FunctionBase
	{
		protected static ValueConverterAdapter x = new ValueConverterAdapter();

		protected object i(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				return null;
			}
			return value;
		}

		protected bool U(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.DbOptions option, bool defaultValue)
		{
			object value = connection.GetDbOption(option);
			return value is bool ? (bool)value : defaultValue;
		}
	}
}
