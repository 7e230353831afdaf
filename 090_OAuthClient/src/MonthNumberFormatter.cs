/*
 * Implements MONTH by checking for exactly one argument and handing the date string to a shared
 * MonthFormatter with an empty parameter array.
 */
using System;


using MelmeTro;

namespace OAuthClient {
	internal class MonthNumberFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		static MonthFormatter monthFormatter = new MonthFormatter();
		public string Info()
		{ return "<mirorel:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that represents the month of the specified date.' xs:type='int'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length != 1)
			{ throw SqlErrors.Y("MONTH", "You must set one parameter."); }
			return monthFormatter.Format(args[0], new string[0]);
		}
	}
}
