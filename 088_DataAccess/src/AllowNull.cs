using System;

namespace DataAccess
{
	internal class AllowNull : FormatterBaseTwo, IFormatter // allownull
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | allownull()]' desc='Returns NULL if the attribute does not exist or the value if it does.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='Returns NULL if the attribute does not exist or the value if it does.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			// Returns the value unchanged, null included. Any difference from other formatters
			// comes from the null handling of the FormatterBaseTwo base.
			if (value == null)
			{
				return null;
			}
			return value;
		}
	}
}
