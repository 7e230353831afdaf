/*
 * Implements REPLACE by passing the searched string to a shared ReplaceFormatter, with the pattern
 * and the replacement as its two option strings.
 */
namespace SqlFunctions
{
	internal class ReplaceFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' /><input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/><input name='string_replacement' desc='The replacement string.' req='true'/><output desc='The new string.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// A null argument array is caught here too, and exactly three arguments are required.
			if (a == null || a.Length != 3)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set three parameters.");
			}
			// If any of the three is null the result is null, so the formatter is never called
			// with a null.
			if (a[0] == null || a[1] == null || a[2] == null)
			{
				return null;
			}
			return ReplaceFunction2.replaceFormatter.Format(a[0], new string[]
			{
				a[1],
				a[2]
			});
		}

		/// <summary>
		/// Static, so one formatter serves every call.
		/// </summary>
		private static ReplaceFormatter replaceFormatter = new ReplaceFormatter();
	}
}
