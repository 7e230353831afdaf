using System;

namespace DataAccess
{
	internal class And2 : FormatterBase, IFormatter // and
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | and(value)]' desc='Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=\"Math            \" name=\"http://www.formatlib.example/formatters/math\" /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary AND of the two inputs.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			// Callers must pass an args array; an empty one raises ProviderException.
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "You must provide one parameter.");
			}
			// A value that fails to convert, or converts to false, returns "false" before the
			// argument is examined.
			try
			{
				if (!StringUtil.ToBoolean(value, false))
				{
					return "false";
				}
			}
			catch (Exception)
			{
				return "false";
			}
			try
			{
				if (!StringUtil.ToBoolean(args[0], false))
				{
					return "false";
				}
			}
			catch (Exception)
			{
				return "false";
			}
			return "true";
		}
	}
}
