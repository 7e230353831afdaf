/*
 * Implements ISNULL with exactly two arguments. The first is returned unless it is null or empty,
 * in which case the replacement is returned.
 */
namespace SqlFunctions
{
	internal class IsNullFunction : FunctionBase, TableLoader
	{
		public IsNullFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 2)
			{
				throw LocalizedMessages.CreateException("isnull", "Two parameters are required.");
			}
			// An empty string is treated like null, so ISNULL('', 'x') gives 'x'. The replacement
			// is returned as given, even when it is itself null or empty.
			if (args[0] == null || args[0].Length <= 0)
			{
				return args[1];
			}
			return args[0];
		}
	}
}
