/*
 * Implements RTRIM by passing its single argument, null included, to a shared
 * TrimTrailingFormatter with an empty option list.
 */
namespace SqlFunctions
{
	internal class RightTrimFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Any argument count other than one raises an error.
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set one parameter.");
			}
			return RightTrimFunction.trimFormatter.Format(a[0], new string[0]);
		}

		/// <summary>
		/// Static, so one formatter instance is reused by every call.
		/// </summary>
		private static TrimTrailingFormatter trimFormatter = new TrimTrailingFormatter();
	}
}
