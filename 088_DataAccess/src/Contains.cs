using System;

namespace DataAccess
{
	internal class Contains : FormatterBase, IFormatter // contains
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFunctionName(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			string ifContains = "true";
			string ifNotContains = "false";
			// The search string is required; with no arguments ProviderException is raised.
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "You must set at least one parameter.");
			}
			if (args.Length > 1)
			{
				ifContains = args[1];
			}
			if (args.Length > 2)
			{
				ifNotContains = args[2];
			}
			// IndexOf(string) compares with the current culture and is case-sensitive, and an
			// empty search string counts as found at position 0, so it returns ifContains.
			if (value.IndexOf(args[0]) < 0)
			{
				return ifNotContains;
			}
			return ifContains;
		}
	}
}
