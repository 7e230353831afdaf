/*
 * Implements DAY by checking for exactly one argument and handing it to a shared
 * DayOfMonthFormatter with an empty option array. The formatter's string is returned unchanged.
 */
namespace SqlFunctions
{
	internal class DayFunction : FunctionBase, TableLoader
	{
		/// <summary>
		/// Created once for the type and reused by every instance and every call.
		/// </summary>
		private static DayOfMonthFormatter dayFormatter = new DayOfMonthFormatter();

		public DayFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='DAY(date)' desc='Returns the integer that specifies the day component of the specified date.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string that specifies the date.' req=true/><output desc='The integer that specifies the day of the specified date.' xs:type='int'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 1)
			{
				throw LocalizedMessages.CreateException("DAY", "You must set one parameter.");
			}
			return dayFormatter.Format(args[0], new string[0]);
		}
	}
}
