/*
 * Implements LEN by handing its single argument, null included, to a shared StringLength formatter
 * and returning that formatter's text result.
 */
namespace SqlFunctions
{
	internal class LengthFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string expression.' req='true'/><output desc='The number of characters of the specified string expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Any argument count other than one is an error, including zero.
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set one parameter.");
			}
			return LengthFunction.lengthFormatter.Format(a[0], new string[0]);
		}

		/// <summary>
		/// Static, so one StringLength instance serves every call.
		/// </summary>
		private static StringLength lengthFormatter = new StringLength();
	}
}
