/*
 * Formatter that ignores its input and returns DateTimeValue.U() formatted by XOr with "file",
 * which the help text describes as a system file time.
 */
namespace DataAccess{
using System;

	internal class Now2:FormatterBaseTwo, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this).ToLower()+"()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><output desc='Current system file time expressed as a date and time.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			return DateTimeValue.U().XOr("file");
		}
	}
}
