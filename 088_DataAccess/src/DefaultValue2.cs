/*
 * Formatter that picks a result by whether the attribute value exists. A null value yields the
 * first parameter, or an empty string when there are no parameters. A present value yields the
 * second parameter if one is given, else the value itself.
 */
namespace DataAccess{
using System;

	internal class DefaultValue2:FormatterBaseTwo, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			// The result for a present value is worked out first. With val "x", pars
			// {"none","yes"} gives "yes" and pars {"none"} gives "x".
			var ifexist = pars.Length < 2 ? val : pars[1];

			// Only null counts as missing; an empty string takes the existing-value branch.
			if ( val == null ) {
				if ( pars.Length >= 1 ) {
					return pars[0];
				}
				return "";
			}

			return ifexist;
		}
	}
}
