/*
 * Implements the csvescape formatter by passing the attribute value to StringUtil.EscapeCsv and
 * returning its result; arguments are not read.
 */
using System;

namespace DataAccess
{
	internal class CsvEscape : FormatterBase, IFormatter // csvescape
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | csvescape()]' desc='Converts the attribute value to a CSV-escaped, single-line string.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='A CSV-escaped version of the attribute value.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			return StringUtil.EscapeCsv(value);
		}
	}
}
