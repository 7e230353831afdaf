/*
 * Maps a boolean-like attribute value to one of two strings, "true" and "false" by default, which
 * the first two parameters can replace.
 */
using System;
namespace DataAccess {
	internal class IfBooleanFormatter : FormatterBaseTwo, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "([iftrue][, iffalse])]' desc='Checks the attribute value and returns true (or iftrue) if true and false (or iffalse) if false.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='iftrue' desc='The optional value returned if the attribute value is true.' default= 'true' />" + "<input name='iffalse' desc='The optional value returned if the attribute value is false.' default= 'false' />" + "<output desc='The string true/false or iftrue/iffalse as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			var ifTrue = "true";
			var ifFalse = "false";
			// Parameters are taken by position, so a single parameter replaces only the true
			// result and the false result stays "false".
			if (parameters.Length > 0) {
				ifTrue = parameters[0];
			}
			if (parameters.Length > 1) {
				ifFalse = parameters[1];
			}
			string result;
			try {
				if (StringUtil.ParseBoolean(value, false)) {
					result = ifTrue;
				}else {
					result = ifFalse;
				}
			}catch (Exception) {
				result = ifFalse;
			}
			return result;
		}
	}
}
