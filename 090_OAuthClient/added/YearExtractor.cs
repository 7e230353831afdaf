using System;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>Returns the year of a date; the optional parameter is the input format (detected when absent).</summary>
	internal class YearExtractor : NonNullFormatterBase
	{
		public override string Format(string value, string[] parameters)
		{
			string format = parameters != null && parameters.Length != 0 ? parameters[0] : null;
			return StringUtil2.TE(StringUtil2.Ec(value, DateParser.E(), format).k());
		}
	}
}
