/*
 * Implements PI, taking no arguments and returning the double constant as text via string.Concat.
 */
namespace SqlFunctions
{
	internal class PiFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><output desc='The constant value of pi.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Any argument at all is rejected.
			if (a.Length != 0)
			{
				throw LocalizedMessages.CreateException("PI", "No parameters are accepted.");
			}
			return string.Concat(3.141592653589793);
		}
	}
}
