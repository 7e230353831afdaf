/*
 * Implements the UNICODE function: the numeric value of the first UTF-16 char of its single
 * argument is returned as decimal text.
 */
namespace DataAccess
{
	internal class Unicode2 : FunctionBase2, IFormatter // UNICODE
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'><ns prefix=\"SqlString        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='ncharacter_expression' desc='The Unicode character expression.' req=true/><output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) // Process
		{
			if (args.Length != 1)
			{
				throw ErrorFactory.Create(StringUtil.GetFunctionName(this), "You must set one parameter.");
			}
			// A null or empty input yields "0" instead of an error.
			if (args[0] == null || args[0].Length == 0)
			{
				return 0.ToString();
			}
			return ((int)args[0][0]).ToString();
		}
	}
}
