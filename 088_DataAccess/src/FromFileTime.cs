/*
 * Formatter that reads the attribute value with StringUtil.IK, passing DateTimeValue.U() as the
 * second argument. The result is formatted through XOr with the optional first parameter. The help
 * text lists the accepted specifiers, such as "s", "file" or a custom pattern.
 */
namespace DataAccess{
using System;

	internal class FromFileTime:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='The filetime converted to a valid datetime string.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			try {
				// When there are no parameters, null is passed to XOr, so it chooses its own
				// output form. Any exception becomes a ProviderException naming this formatter.
				return StringUtil.IK(val, DateTimeValue.U()).XOr(pars!=null && pars.Length != 0 ? pars[0] : null);
			} 
			catch ( Exception ex) {
				throw new ProviderException( StringUtil.iH(this), StringUtil.sw(ex));
			}
		}
	}
}
