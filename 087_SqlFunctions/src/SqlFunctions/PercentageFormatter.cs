using System.Globalization;
using System;

namespace SqlFunctions {
	internal class PercentageFormatter : AttributeFormatterBase, TableLoader {

    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/><output desc='The original value formated as a percentage.'/></mirorel:info>";
    }

    public override string Format(string value, string[] args) {
			// Returns the attribute value as a percentage
			int digits = 2;
			if ((args != null) && (args.Length != 0)) {
				digits = StringUtil2.z(args[0], 2);
			}

			double number = StringUtil2.j(value, 0d);

			// A fixed en-US culture keeps separators identical on every machine, and false ignores
			// user overrides. "P" multiplies by 100, so 0.1234 with 2 digits shows 12.34 with a
			// percent sign.
			NumberFormatInfo formatInfo = new CultureInfo("en-US", false).NumberFormat;
			// A negative digit count keeps the culture's default of 2 decimals.
			if (digits >= 0)
				formatInfo.PercentDecimalDigits = digits;

			return number.ToString("P", formatInfo);
		}
	}


	internal class PlatformFormatter : FormatterBase2, TableLoader {

    public string GetHelp() {
      return "<mirorel:info title='platform([detail])' desc='Returns various aspects of the current runtime.'><input name='detail' desc='The optional information sought about the platform. If detail is not specified, Java or .NET is returned. The allowed values are osname, osversion, version, username.' values='osname, osversion, version, username'/><output desc='The platform information.'/></mirorel:info>";
    }

    /// <summary>
    /// Always returns ".net", whatever detail is requested.
    /// </summary>
    public override String Format(String value, String[] args) {
      // Returns various aspects of the current runtime;
      //  JavaScript: platform( [detail] ), where:
      //  If detail is not specified, Java or .NET is returned.  Allowed
      //  values are osname, osversion, version, username.

      if (args.Length < 1) {
        return ".net";
      }


      StringUtil2.ge(args[0]);

      // Only the default is supported; the detail parameter is ignored.
      return ".net";

    }
  } // PlatformFormatter
} // SqlFunctions
