/*
 * Implements the YEAR function by passing its single argument, with an empty argument list, to a
 * shared YearImplementation instance and returning that result.
 */
namespace DataAccess
{
	internal class Year : FunctionBase2, IFormatter // YEAR
	{
		private static YearImplementation Implementation = new YearImplementation();

		public string GetInfo() // Info
		{
			return "<mirorel:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=\"SqlDate        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) // Process
		{
			if (args.Length != 1)
			{
				// Exactly one argument is required; any other count raises an ErrorFactory error
				// named YEAR.
				throw ErrorFactory.Create("YEAR", "You must set one parameter.");
			}
			return Implementation.Invoke(args[0], new string[0]);
		}
	}
}
