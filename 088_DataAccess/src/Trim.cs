/*
 * Implements the TRIM function by passing its single argument, with an empty argument list, to a
 * StringTrimmer formatter.
 */
namespace DataAccess
{
	internal class Trim : FunctionBase2, IFormatter // TRIM
	{
		/// <summary>
		/// One static StringTrimmer is shared by all Trim instances.
		/// </summary>
		private static StringTrimmer Trimmer = new StringTrimmer();

		public string GetInfo() // Info
		{
			return "<mirorel:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'><ns prefix=\"SqlString        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading and trailing blanks removed.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) // Process
		{
			// Exactly one argument is required; any other count raises an ErrorFactory error.
			if (args.Length != 1)
			{
				throw ErrorFactory.Create(StringUtil.GetFunctionName(this), "You must set one parameter.");
			}
			return Trimmer.Invoke(args[0], new string[0]);
		}
	}
}
