/*
 * Implements REVERSE: a null argument stays null. Otherwise the string is loaded into a
 * TextBuilder, G is called on it, and the resulting text is returned.
 */
namespace SqlFunctions
{
	internal class ReverseFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string.' required='true' /><output desc='The reversed string.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Exactly one argument is required.
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException("reverse", "You must set one parameter.");
			}
			if (a[0] == null)
			{
				return null;
			}
			var stringBuilder = new TextBuilder(a[0]);
			return stringBuilder.G().ToString();
		}
	}
}
