namespace DataAccess
{
	internal abstract partial class FunctionBase
	{
		// AverageFunction's FunctionBase.ValueHelper.GetValueAsDouble: 087's twin AverageFunction reads SqlFunctionBase.Converter
		// there, the shared converter that 088's functions read as x (JsonMaxFunction's x.GetValueAsDouble).
		protected static ValueConverterAdapter ValueHelper => x;
	}
}
