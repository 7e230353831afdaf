/*
 * Implements the TOSTRING function: the first argument is returned unchanged, an empty string is
 * returned when args is null or empty, and extra arguments are ignored.
 */
namespace DataAccess
{
	internal class ToStringFunction : FunctionBase2, IFormatter // TOSTRING
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=\"SqlString        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></mirorel:info>";
		}

		public override string Evaluate(string[] args) // Process
		{
			if (args != null && args.Length != 0)
			{
				return args[0];
			}
			return "";
		}
	}
}
