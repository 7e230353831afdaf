/*
 * Implements ENDSWITH by rearranging its two arguments for a shared EndsWithFormatter. The
 * searched text becomes the value to format, and the formatter arguments carry the suffix and the
 * two possible results.
 */
namespace SqlFunctions
{
	internal class EndsWithFunction : FunctionBase, TableLoader
	{
		private static EndsWithFormatter endsWithFormatter = new EndsWithFormatter();

		public EndsWithFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='ENDSWITH(character_expression, character_suffix)' desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_suffix' desc='The character suffix to search for.' req='true'/><output desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.' xs:type='int'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 2)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "Two parameters are required.");
			}
			// Formatter arguments in order: the suffix first, then the literals "1" and "0", which
			// match the 1-or-0 result described in GetInfoXml.
			string[] formatArgs = new string[3];
			formatArgs[0] = args[1];
			formatArgs[1] = "1";
			formatArgs[2] = "0";
			return endsWithFormatter.Format(args[0], formatArgs);
		}
	}
}
