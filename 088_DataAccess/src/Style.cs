namespace DataAccess
{
	internal class Style : FormatterBase, IFormatter // addstyle
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFunctionName(this) + "(style)]' desc='Adds style to the string represented by the attribute value.'><ns prefix=\"HTML            \" name=\"http://www.formatlib.example/formatters/html\" /><input  name='style' desc='The style to apply to the string represented by the attribute value.' required='true' /><output desc='The string after the style was added.' /></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "You must set one parameter.");
			}
			// The style argument is inserted verbatim inside a quoted attribute, and the value is inserted
			// without escaping.
			return "<span style=\"" + args[0] + "\">" + value + "</span>";
		}
	}
}
