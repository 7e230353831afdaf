/*
 * Formatter classes that each turn an attribute string, plus an optional array of string
 * parameters, into a single output string. Each class pairs a GetDocumentation method, which
 * returns markup describing its usage, parameters and output, with an Evaluate override that does
 * the work. Evaluate reads parameters by position, and many classes check the count first and
 * throw ProviderException tagged with StringUtil.Id(this) when required ones are missing. Parsing
 * and formatting go through the shared helpers StringUtil, DecimalHelper and StringSlicer. The
 * classes with Variant in their names, plus RegexGroupFormatter and RegexAllGroupsFormatter, only
 * add a parameterless constructor that calls the base class. JoinFormatter differs from the rest:
 * it takes an array of values through JoinValues instead of overriding Evaluate.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;

namespace DataAccess {
  /// <summary>
  /// Generates a value left justified in a string of a specified length.</summary>
  internal class LeftJustifyFormatter : FormatterBase, IFormatter {
    /// <summary>
    /// The title embeds StringUtil.Id(this), so the name shown in the help comes from that helper
    /// rather than from a fixed string.
    /// </summary>
    public string GetDocumentation() {
// The markup is one concatenated string. Its input elements list the parameters in the order
// Evaluate reads them from param.
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='width'     desc='The total width of the output string.' required='true'/>" +
"<input name='character' desc='The optional character used for padding. The default is a space.' default=' ' />" +
"<output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      // Only the width is required. Without it a ProviderException is thrown instead of returning
      // the input.
      if (param.Length < 1) {
        throw new ProviderException(StringUtil.Id(this), "You must set at least one parameter.");
      }
      char fillChar = ' ';
      // Only the first character of the second parameter is used, so "*-" pads with '*'. An empty
      // second parameter keeps the space default.
      if (param.Length > 1 && param[1].Length > 0) { fillChar = param[1][0]; }
      // The width is parsed with 0 as the fallback value. Its sign is kept here because it picks
      // the side to pad.
      int width = StringUtil.ToInteger(param[0], 0);
      // The absolute value is the target length. A positive width pads on the right (left justify)
      // and a negative width pads on the left.
      int length = Math.Abs(width);
      // Example: attr "ab" with width 5 gives fillCount 3 and "ab   ", and width -5 gives "   ab".
      // If attr is already at least that long, it is returned unchanged and never truncated.
      if (attr.Length < length) {
        int fillCount = length - attr.Length;
        string fill = "";
        // The padding is built one fill character per iteration.
        for (int i = 0; i < fillCount; i++) { fill += fillChar; }
        if (width < 0) return fill + attr;
        return attr + fill;
      }
      return attr;
    }
  }

  /// <summary>
  /// Generates the indexth substring from a string given a delimiter.</summary>
  internal class SplitFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' />" +
"<input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' />" +
"<output desc='The requested token.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      // Both the delimiter and the index must be present, even though an empty delimiter is later
      // replaced.
      if (param.Length < 2) {
        throw new ProviderException(StringUtil.Id(this), "You must set two parameters.");
      }
      // The index is 1-based and parsed with 1 as the fallback. Zero, or an empty attribute,
      // yields an empty string at once.
      int index = StringUtil.ToInteger(param[1], 1);
      if (index == 0 || StringUtil.IsNullOrEmpty(attr)) {
        return "";
      }
      // An empty delimiter falls back to a single space.
      string delimiter = StringUtil.IsNullOrEmpty(param[0]) ? " " : param[0];
      string[] tokens = StringUtil.Split(attr, false, delimiter);
      int count = tokens.Length;
      // A positive index counts from the left and is made zero-based. A negative index counts from
      // the right. With tokens a, b, c: 2 gives "b", -1 gives count + index = 2 and so "c", and 4
      // or -4 gives "".
      if (index >= 1 && index <= count) { index--; }
      else if (index < 0 && count + index >= 0) { index = count + index; }
      else { return ""; }
      return tokens[index];
    }
  }

  /// <summary>
  /// Returns a regular expression match from a string.</summary>
  internal class RegexMatchFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='pattern' desc='The regular expression pattern to match.' required='true' />" +
"<input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/>" +
"<input name='option'  desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' />" +
"<input name='group'   desc='The named group of the match to return.  Only valid if a name is provided in the regex.  Setting this value to \\'all\\' will return a comma-seperated list of all group matches in the specified index.' />" +
"<output                     desc='The result of the regular expression match.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 1) { throw new ProviderException(StringUtil.Id(this), "You must set at least one parameter."); }
      // An empty or null attribute is returned as it came in, before the pattern is even checked.
      if (StringUtil.IsNullOrEmpty(attr)) { return attr; }
      // An empty pattern yields an empty string rather than matching at every position.
      if (StringUtil.IsNullOrEmpty(param[0])) { return ""; }
      // -1 means no index was supplied, so only the first match is taken through Regex.Match. A
      // supplied index is parsed with 0 as the fallback and picks from the full match list.
      int index = -1;
      if (param.Length > 1) { index = StringUtil.ToInteger(param[1], 0); }
      RegexOptions opt = RegexOptions.None;
      if (param.Length > 2) {
        // The option string is lowercased and searched by substring, so case, order and separators
        // don't matter. "IgnoreCase, Multiline" sets both flags, and unknown names are ignored.
        string config = param[2].ToLower();
        if (config.IndexOf("singleline") >= 0) { opt |= RegexOptions.Singleline; }
        if (config.IndexOf("multiline") >= 0) { opt |= RegexOptions.Multiline; }
        if (config.IndexOf("ignorecase") >= 0) { opt |= RegexOptions.IgnoreCase; }
        if (config.IndexOf("ignorepatternwhitespace") >= 0) { opt |= RegexOptions.IgnorePatternWhitespace; }
      }
      string group = null;
      // The optional fourth parameter names the group to return. It is handed to AddGroup, which
      // decides how to read it.
      if (param.Length > 3) { group = param[3]; }
      if (index < 0) {
        // When nothing matches, Regex.Match returns an unsuccessful Match whose Value is empty, so
        // the result is "" and not an exception.
        Match mt = Regex.Match(attr, param[0], opt);
        return AddGroup(mt, group);
      } else {
        Regex rg = new Regex(param[0], opt);
        MatchCollection mc = rg.Matches(attr);
        // An index past the last match yields "". For example, index 2 with only two matches
        // (indices 0 and 1) returns "".
        if (index >= mc.Count) { return ""; }
        return AddGroup(mc[index], group);
      }
    }
    /// <summary>
    /// Chooses what to return from one match. An empty group gives the whole match. "all" gives
    /// every group, including group 0, joined by commas. A numeric string selects a group by
    /// number, and anything else selects it by name. For a number or name the match doesn't have,
    /// .NET returns an unsuccessful group, so Value is "".
    /// </summary>
    private string AddGroup(Match mt, string grp) {
      if (StringUtil.IsNullOrEmpty(grp)) { return mt.Value; }
      if (StringUtil.IsEqual(grp, "all")) { 
        // Groups.Count includes group 0, the whole match. Pattern (a)(b) on "ab" therefore yields
        // "ab,a,b".
        int cnt = mt.Groups.Count;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < cnt; i++) {
          sb.Append(mt.Groups[i].Value);
          // A comma is placed between values only, never after the last one.
          if (i < cnt - 1) { sb.Append(','); }
        }
        return sb.ToString(); 
      }
      if (StringUtil.IsInteger(grp)) {
        int n = StringUtil.ToInteger(grp, 0);
        return mt.Groups[n].Value;
      }
      return mt.Groups[grp].Value;
    }
  }

  internal class RegexMatchVariantFormatter : Add2 {
    public RegexMatchVariantFormatter() : base() {}
  }

  internal class ModulusVariantFormatter : ModulusFormatter {
    public ModulusVariantFormatter() : base() {}
  }

  internal class PowerVariantFormatter : PowerFormatter {
    public PowerVariantFormatter() : base() {}
  }

  internal class RoundVariantFormatter : RoundFormatter {
    public RoundVariantFormatter() : base() {}
  }

  internal class FormatterVariant : FormatterRootBase {
    public FormatterVariant() : base() {}
  }

  /// <summary>
  /// Returns the MD5Hash of the input</summary>
  internal class Md5HashFormatter : Hash, IFormatter {
    public string GetHelp() {
return "<mirorel:info title='[rss:attr | md5hash([converttobase64])]' desc='Computes the MD5 hash of the attribute value.'>" +
"<input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' />" +
"<ns prefix=Miscellaneous    name=http://www.scripting.example/formatters/misc />" +
"<output desc='The base 64 encoded MD5 hash.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      // The hashing is done by the inherited ComputeHash, which gets the algorithm name "MD5" and
      // the unchanged parameter array.
      return this.ComputeHash(attr, param, "MD5");
    }
  }

  /// <summary>
  /// Returns the MOD operation with the attribute.</summary>
  internal class ModulusFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'>" +
"<ns prefix=Math             name=http://www.scripting.example/formatters/math />" +
"<input name='value' desc='The number to divide the attribute value by.' required='true' />" +
"<output desc='The modulus of the attribute value divided by the specified parameter.'/>" +
"</mirorel:info>";
    }

    ///Output
    /**
      5,2 => 1
    */
    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 1) { throw new ProviderException(StringUtil.Id(this), "You must set one parameter."); }
      // The dividend is parsed with zero as the fallback and the divisor with one. The result is
      // formatted back to a string by DecimalHelper.
      BigNumber num = DecimalHelper.ParseDecimal(attr, BigNumber.Zero);
      BigNumber div = DecimalHelper.ParseDecimal(param[0], BigNumber.One);
      return DecimalHelper.FormatDecimal(num.Mod(div));
    }
  }

  /// <summary>
  /// Returns the numeric value for the month for a given datetime.</summary>
  internal class MonthFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'>" +
"<ns prefix='Date'           name=http://www.scripting.example/formatters/date />" +
"<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
"<output desc='The number representation of the month of the year.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      try {
      string format = null;
      if (param != null && param.Length > 0) format = param[0];
      // The optional first parameter is passed as the input format, null when absent. The current
      // UTC time is passed as the fallback value for the parse.
      DateTimeValue dt = StringUtil.ParseDateTime(attr, DateTimeValue.UtcNow(), format);
      return StringUtil.ToString(dt.GetMonth());
      }catch(Exception ex){
        // Any failure in parsing or formatting is rewrapped as a ProviderException carrying this
        // formatter's Id and the original message.
        throw new ProviderException(StringUtil.Id(this), StringUtil.GetMessage(ex));
      }
    }
  }

  /// <summary>
  /// Returns the input value multiplied by the given value.</summary>
  internal class MultiplyFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'>" +
"<ns prefix=Math             name=http://www.scripting.example/formatters/math />" +
"<input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/>" +
"<output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      BigNumber bd = DecimalHelper.ParseDecimal(attr, BigNumber.Zero);
      // The multiplier defaults to 2, and an unparsable parameter keeps 2 as the fallback.
      // Example: "3" alone gives 6, and "3" with "1.5" gives 4.5.
      BigNumber two = BigNumber.FromLong(2L);
      if (param != null && param.Length > 0) two = DecimalHelper.ParseDecimal(param[0], two);
      return DecimalHelper.FormatDecimal(bd.Multiply(two));
    }
  }

  /// <summary>
  /// Compares to a value and returns an indicator in situations where not equal or equal.</summary>
  internal class NotEqualsFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='value' desc='The string to compare with the attribute value.' required='true' />" +
"<input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' />" +
"<input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' />" +
"<output desc='The string true/false or equals/notequals as described.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 1) { throw new ProviderException(StringUtil.Id(this), "You must set at least one parameter."); }
      // The optional second and third parameters replace the literal "true" and "false" results.
      string notequals = (param != null && param.Length > 1) ? param[1] : "true";
      string equals = (param != null && param.Length > 2) ? param[2] : "false";
      // string.Equals is an ordinal, case-sensitive comparison, so "abc" against "ABC" counts as
      // not equal. Example: attr "x" with parameters "x", "diff", "same" returns "same".
      return (attr.Equals(param[0])) ? equals : notequals;
    }
  }

  /// <summary>
  /// Returns the string value of the current datetime in the given format.</summary>
  internal class CurrentDateFormatter : FormatterBaseTwo, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'>" +
"<ns prefix='Date'           name=http://www.scripting.example/formatters/date />" +
"<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' />" +
"<output desc='The current system date formatted as specified.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      string format = null;
      if (param != null && param.Length > 0) { format = param[0]; }
      // The attribute is ignored. The time is always the current UTC time, formatted with the
      // first parameter, or with null when none is given.
      return DateTimeValue.UtcNow().Format(format);
    }
  }

  /// <summary>
  /// Generates a value in which all the white space is removed from the string.</summary>
  internal class RemoveWhitespaceFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<output desc='The string without the space.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      // Every run of whitespace characters, including tabs and line breaks, is removed, so "a
      // b\tc\n" becomes "abc".
      return Regex.Replace(attr,"\\s+",  "",RegexOptions.IgnoreCase | RegexOptions.Multiline);
    }
  }

  /// <summary>
  /// Returns the OR of two boolean values.</summary>
  internal class OrFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'>" +
"<ns prefix=Math             name=http://www.scripting.example/formatters/math />" +
"<input name='value' desc='The boolean value to compare by.' required='true' />" +
"<output desc='The binary OR of the two inputs.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 1) {
        throw new ProviderException(StringUtil.Id(this), "You must provide at least one parameter.");
      }

      try {
        // Each side is converted with false as the fallback, and any exception is swallowed, so a
        // side that can't be read counts as false. The attribute is checked first, so the
        // parameter is read only when the attribute is not true.
        if (StringUtil.ToBool(attr, false)) { return "true"; }
      } catch (Exception) {}
      try {
        if (StringUtil.ToBool(param[0], false)) { return "true"; }
      } catch (Exception) {}
      // Reached only when neither side converted to true.
      return "false";
    }
  }

  /// <summary>
  /// Returns the combined path of two paths.</summary>
  internal class PathCombineFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'>" +
"<ns prefix='Path'           name='http://www.scripting.example/formatters/path' />" +
"<input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/>" +
"<output desc='The combined path.' />" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 1) {
        throw new ProviderException(StringUtil.Id(this), "You must set one parameter.");
      }
      string path1 = attr;
      string path2 = param[0];

      // A parameter starting with '/' is treated as already rooted and returned as is, so the
      // attribute is ignored.
      if (path2.StartsWith("/")) { return path2; }

      // Paths starting with '~' are combined as '/'-separated text without touching the file
      // system. All other paths go through StringUtil.AbsolutePath and then Path.GetFullPath,
      // which returns an absolute operating-system path.
      if (path1.StartsWith("~")) {
        // Trailing slashes are trimmed so that appending "/" + part does not double them. "~/a/"
        // becomes "~/a".
        path1 = RTrim(path1, '/');
        string[] parts = StringSlicer.Split(path2, "/");
        for (int i = 0; i < parts.Length; i++) {
          if (parts[i].Equals("..")) {
            // ".." drops the last segment of the result built so far. "~/a/b" combined with "../c"
            // gives "~/a/c".
            path1 = StringSlicer.Substring(path1, 0, path1.LastIndexOf('/')); //remove previous position
          }
          else {
            // Every other part, including ".", is appended as a new segment. "~/a/" combined with
            // "b" gives "~/a/b".
            path1 = path1 + "/" + parts[i];
          }
        }
        // A trailing slash on the parameter is carried over to the result.
        if (path2.EndsWith("/") && !path1.EndsWith("/")) path1 += "/";
      }
      else {
        path1 = StringUtil.AbsolutePath(path1, path2);
        path1 = Path.GetFullPath(path1);
      }
      return path1;
    }

    /// <summary>
    /// Walks from the end and removes one character for each trailing occurrence of ch, stopping at
    /// the first different character. "~/a//" gives "~/a", and a string made only of ch gives "".
    /// </summary>
    private string RTrim(string str, char ch) {
      string rtn = str;
      for (int i = str.Length - 1; i >= 0; i--) {
        if (str[i] != ch) break;
        rtn = StringSlicer.Substring(rtn, 0, rtn.Length - 1);
      }
      return rtn;
    }
  }

  /// <summary>
  /// Returns a percentage of a number/string</summary>
  internal class PercentageFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/>" +
"<output desc='The original value formated as a percentage.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      int count = 2;
      if (param != null && param.Length > 0) {
        // The number of decimal places is parsed with 2 as the fallback.
        count = StringUtil.ToInteger(param[0], 2);
      }

      BigNumber inputDec = DecimalHelper.ParseDecimal(attr, BigNumber.Zero);
      // The culture is fixed to en-US, so the percent sign and separators don't change with the
      // machine's culture.
      NumberFormatter info = NumberFormatter.GetPercentInstance(new CultureInfo("en-US", false));

      // Minimum and maximum are set to the same count, so the output always has exactly that many
      // decimals. A negative count skips both calls and leaves the formatter's own defaults.
      if (count >= 0) {
        info.SetMaximumFractionDigits(count);
        info.SetMinimumFractionDigits(count);
      }

      return info.Format(inputDec);
    }
  }

  /// <summary>
  /// Returns platform information</summary>
  internal class PlatformFormatter : FormatterBaseTwo, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='platform([detail])' desc='Returns various aspects of the current runtime.'>" +
"<input name='detail' desc='The optional information sought about the platform. If detail is not specified, Java or .NET is returned. The allowed values are osname, osversion, version, username.' values='osname, osversion, version, username'/>" +
"<output desc='The platform information.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 1) return ".net";
      return ".net";
    }
  }

  /// <summary>
  /// Returns the value to the given power for the attribute</summary>
  internal class PowerFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'>" +
"<ns prefix=Math             name=http://www.scripting.example/formatters/math />" +
"<input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' />" +
"<output desc='Result of raising the attribute value to the specified power.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      int pow = 2;
      // The exponent is an integer that defaults to 2, and the base is parsed with zero as the
      // fallback. Example: "3" with no parameters gives 9.
      if (param != null && param.Length > 0) { pow = StringUtil.ToInteger(param[0], 2); }
      return DecimalHelper.FormatDecimal(DecimalHelper.ParseDecimal(attr, BigNumber.Zero).Power(pow));
    }
  }

  /// <summary>
  /// Generates a string using an attributes values split by a delimiter.</summary>
  internal class JoinFormatter : IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/>" +
"<output desc='The concatenated values.'/>" +
"</mirorel:info>";
    }

    /// <summary>
    /// Takes an array of values instead of a single attribute. A null or empty array throws, and
    /// the delimiter defaults to a comma.
    /// </summary>
    public string JoinValues(string[] attr, string[] param) {
      if (attr == null || attr.Length < 1) { throw new ProviderException(StringUtil.Id(this), "Attribute value is required."); }
      string delim = ",";
      // An explicit empty delimiter is kept, which joins the values with nothing between them.
      if (param != null && param.Length > 0) { delim = param[0]; }
      string rtn = "";
      for (int i = 0; i < attr.Length; i++) {
        // The delimiter follows every value but the last. ["a","b","c"] with "|" gives "a|b|c".
        rtn += attr[i] + ((i == attr.Length - 1) ? "" : delim);
      }
      return rtn;
    }
  }

  /// <summary>
  /// Escape a string.</summary>
  internal class PsvEscapeFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | psvescape()]' desc='Converts the attribute value to a PSV-escaped, single-line string.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<output desc='A PSV-escaped version of the attribute value.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      // The attribute is passed straight to StringUtil.ASCIIEncode, and the parameters are
      // ignored.
      return StringUtil.ASCIIEncode(attr);
    }
  }

  /// <summary>
  /// Returns a random integer between 0 and the input (exclusive upperbound) for the given value.</summary>
  internal class RandomIntegerVariantFormatter : RandomIntegerFormatter {
    public RandomIntegerVariantFormatter() : base() {}
  }

  /// <summary>
  /// Returns a random integer between 0 and the input (exclusive upperbound) for the given value.</summary>
  internal class RandomIntegerFormatter : FormatterBaseTwo, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'>" +
"<ns prefix=Math             name=http://www.scripting.example/formatters/math />" +
"<input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' />" +
"<output desc='A random integer between 0 and the specified value.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      int rand = 100;
      // The bound defaults to 100 and is handed to StringUtil.Random. The result is converted back
      // to text.
      if (param != null && param.Length > 0) { rand = StringUtil.ToInteger(param[0], 100); }
      return StringUtil.ToString(StringUtil.Random(rand));
    }
  }

  /// <summary>
  /// Returns random text</summary>
  internal class RandomTextFormatter : FormatterBaseTwo, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'>" +
"<ns prefix=Miscellaneous    name=http://www.scripting.example/formatters/misc />" +
"<input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/>" +
"<output desc='The random text.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      int cnt = 8;
      // The count is read only when exactly one parameter is given. A parse exception is
      // swallowed, which leaves the default of 8.
      if (param.Length == 1) {
        try { cnt = StringUtil.ToInteger(param[0], 8); } catch (Exception) { }
      }
      string rtn = "";
      for (int i = 0; i < cnt; i++) {
        // Character kinds follow position. Even indices get a digit, odd indices divisible by 3
        // (3, 9, 15 and so on) get an uppercase letter, and the other odd indices get a lowercase
        // letter. For 8 characters the pattern is digit, lower, digit, upper, digit, lower, digit,
        // lower.
        if (i % 2 == 0) { //[0..9]
          rtn += (char)((int)'0' + StringUtil.Random(10));
        }
        else if (i % 3 == 0) { //[65..90]
          rtn += (char)((int)'A' + StringUtil.Random(26));
        }
        else {
          rtn += (char)((int)'a' + StringUtil.Random(26));
        }
      }
      return rtn;
    }
  }

  /// <summary>
  /// Returns a readable, formatted size given number in bytes</summary>
  internal class FileSizeFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "([bytes])]' desc='Returns a readable, formatted size.'>" +
"  <input name='bytes' desc='The optional size in bytes.'/>" +
"  <output desc='The formatted size.'/>" +
"</mirorel:info>";
    }
    public override string Evaluate(string value, string[] param) {
      string rtn = "";
      try {
        // Double.Parse uses the current culture. Any parse or format exception is rewrapped with
        // the fixed name "GetFileSize".
        double doubleVal = Double.Parse(value);
        // The thresholds are 2^30, 2^20 and 2^10 bytes, checked from the largest down.
        if (doubleVal >= 1073741824) {
          rtn = string.Format("{0:##.##}", (doubleVal / 1073741824)) + " GB";
        }
        else if (doubleVal >= 1048576) {
          rtn = string.Format("{0:##.##}", (doubleVal / 1048576)) + " MB";
        }
        else if (doubleVal >= 1024) {
          // "##.##" shows up to two decimals and drops trailing zeros. 1536 gives "1.5 KB" and
          // 2048 gives "2 KB".
          rtn = string.Format("{0:##.##}", (doubleVal / 1024)) + " KB";
        }
        else {
          // With the "##" format, a value of 0 prints no digits, so it gives " Bytes".
          rtn = string.Format("{0:##}", doubleVal) + " Bytes";
        }
      }
      catch (Exception ex) {
        throw new ProviderException("GetFileSize", ex.Message);
      }
      return rtn;
    }
  }

  /// <summary>
  /// Regular Expression find a group.</summary>
  internal class RegexGroupFormatter : RegexMatchFormatter {
    /// <summary>
    /// Behaves exactly like RegexMatchFormatter. The group is chosen by the fourth parameter, not
    /// by this type.
    /// </summary>
    public RegexGroupFormatter() : base() {}
  }

  /// <summary>
  /// Regular Expression find all groups.</summary>
  internal class RegexAllGroupsFormatter : RegexMatchFormatter {
    public RegexAllGroupsFormatter() : base() {}
  }

  /// <summary>
  /// Generates a string that has found all occurances of expression parameter in a string and replaced them with the parameter expression.</summary>
  internal class RegexReplaceFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='search'        desc='The regular expression to search with.'   required=true />" +
"<input name='replacewith'   desc='The text to replace the match with.'      required=true />" +
"<input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' />" +
"<output                     desc='The regex replaced string.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 2) { throw new ProviderException(StringUtil.Id(this), "You must provide both the search string and the replacement text to regexreplace."); }
      // An empty attribute is returned unchanged, and startat is parsed with 0 as the fallback.
      if (StringUtil.IsNullOrEmpty(attr)) { return attr; }
      int index = 0;
      if (param.Length > 2) { index = StringUtil.ToInteger(param[2], 0); }
      // With an empty pattern the replacement text alone is returned.
      if (StringUtil.IsNullOrEmpty(param[0])) return param[1];

      // The attribute is split at the start index. The prefix is left untouched and only the rest
      // is searched, then the two are joined again. "a1b2" from index 2 with pattern \d and "X"
      // gives "a1bX".
      string safe = StringSlicer.Substring(attr, 0, index);
      string changable = StringSlicer.Substring(attr, index);
      // With Multiline, ^ and $ match at each line boundary. The replacement follows Regex.Replace
      // rules, so $1 refers to group 1.
      Regex rg = new Regex(param[0], RegexOptions.Multiline);
      changable = rg.Replace(changable, param[1]);
      return safe + changable;
    }
  }

  /// <summary>
  /// Generates a string that has removed a range of characters.</summary>
  internal class RemoveFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='index' desc='The position to begin deleting the characters.' required='true' />" +
"<input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.' required='false' />" +
"<output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 1) {
        throw new ProviderException(StringUtil.Id(this), "You must set at least one parameter.");
      }
      // An empty attribute yields "", even when count is given.
      if (StringUtil.IsNullOrEmpty(attr)) { return ""; }

      // A negative start is clamped to 0. A start at or past the end returns the attribute
      // unchanged.
      int start = Math.Max(StringUtil.ToInteger(param[0], 0), 0); 
      if (start >= attr.Length) { return attr; }

      // When count is missing, it defaults to the whole length. Zero or a negative count deletes
      // nothing.
      int count = (param.Length > 1) ? StringUtil.ToInteger(param[1], attr.Length) : attr.Length;
      if (count <= 0) { return attr; }

      // The count is capped at the characters left after start, so Remove never runs past the end.
      // "abcdef" with 2 and 10 deletes Min(10, 4) = 4 characters and gives "ab".
      return attr.Remove(start, Math.Min(count, (attr.Length - start)));
    }
  }

  /// <summary>
  /// Generates a string that has all substrings of a parameter expression with a new parameter.</summary>
  internal class ReplaceFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='oldvalue' desc='The string to be replaced.' required='true' />" +
"<input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' />" +
"<input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' />" +
"<output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 2) {
        throw new ProviderException(StringUtil.Id(this), "You must set at least one parameter.");
      }
      if (StringUtil.IsNullOrEmpty(attr)) { return attr; }
      // When the third parameter is "true" in any case, the first parameter is read as a
      // hexadecimal character code, so "41" becomes "A". The converted value is written back into
      // the caller's param array.
      if ((param.Length > 2) && ("true".Equals(param[2].ToLower()))) {
        param[0] = ConvertHexString(param[0]);
      }
      // An empty search string returns the replacement alone instead of replacing anything.
      if (StringUtil.IsNullOrEmpty(param[0])) return param[1];
      attr = StringUtil.Replace(attr, param[0], param[1]);
      return attr;
    }
    private string ConvertHexString(string attr) {
      // Convert.ToInt32 with base 16 throws FormatException on non-hex text. Convert.ToChar throws
      // OverflowException for codes above 0xFFFF.
      return Convert.ToChar(Convert.ToInt32(attr, 16)).ToString();
    }

  }

  /// <summary>
  /// Generates the last index in which a substring appears.  If the parameter is not found it returns -1.</summary>
  internal class ReverseFindFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='substring' desc='The string to search for in the original value.' required='true' />" +
"<input name='startindex' desc='The optional index at which to start the search.' />" +
"<output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/>" +
"</mirorel:info>";
    }

    public override String Evaluate(string attr, string[] param) {
      if (param.Length < 1) {
        throw new ProviderException(StringUtil.Id(this), "You must set at least one parameter.");
      }
      // The start defaults to the last index and is clamped into the range 0 to Length - 1.
      int start = (param.Length > 1) ? StringUtil.ToInteger(param[1], (attr.Length-1) ): (attr.Length-1);
      start = Math.Min(start, attr.Length-1);
      start = Math.Max(start, 0);
      // LastIndexOf searches backward from start, and the match must end at or before start.
      // "abcabc" with "bc" gives 4, and with start 3 it gives 1.
      return StringUtil.ToString(attr.LastIndexOf(param[0], start));
    }
  }

  /// <summary>
  /// Generates the indexth substring from a string given a delimiter starting from the right side.</summary>
  internal class RightSplitFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' />" +
"<input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' />" +
"<output desc='The requested token.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 2) {
        throw new ProviderException(StringUtil.Id(this), "You must set two paramters.");
      }
      // The index is 1-based and parsed with 1 as the fallback. Zero, or an empty attribute,
      // returns "".
      int index = StringUtil.ToInteger(param[1], 1);

      if (index == 0 || StringUtil.IsNullOrEmpty(attr)) {
        return "";
      }

      string delimiter = StringUtil.IsNullOrEmpty(param[0]) ? " " : param[0];
      string[] tokens = StringUtil.Split(attr, false, delimiter);
      int count = tokens.Length;

      // The direction is the reverse of SplitFormatter. A positive index counts from the right and
      // a negative one from the left. With tokens a, b, c: 1 gives "c", 3 gives "a", -1 gives "a"
      // and -2 gives "b". Anything out of range gives "".
      if (index >= 1 && index <= count) { index = count - index; }
      else if (index < 0 && count + index >= 0) { index = (index * -1) - 1; }
      else { return ""; }
      return tokens[index];
    }
  }

  /// <summary>
  /// Generates a value right justified in a string of a specified length.</summary>
  internal class RightJustifyFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'>" +
"<ns prefix=String         name=http://www.scripting.example/formatters/string />" +
"<input name='width'     desc='The total width of the output string.' required='true'/>" +
"<input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' />" +
"<output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/>" +
"</mirorel:info>";
    }

    public override string Evaluate(string attr, string[] param) {
      if (param.Length < 1) {
        throw new ProviderException(StringUtil.Id(this), "You must set at least one parameter.");
      }
      char fillChar = ' ';
      // Only the first character of the second parameter is used as the fill. An empty value keeps
      // the space.
      if (param.Length > 1 && param[1].Length > 0) { fillChar = param[1][0]; }
      int width = StringUtil.ToInteger(param[0], 0);
      // The sign works opposite to LeftJustifyFormatter. A positive width pads on the left and a
      // negative width pads on the right. "ab" with 5 and "0" gives "000ab", and with -5 gives
      // "ab000".
      int length = Math.Abs(width);
      if (attr.Length < length) {
        int fillCount = length - attr.Length;
        string fill = "";
        for (int i = 0; i < fillCount; i++) { fill += fillChar; }
        if (width < 0) return attr + fill;
        return fill + attr;
      }
      return attr;
    }
  }

  internal class RoundingVariantFormatter : RootDirectory {
    public RoundingVariantFormatter() : base() {}
  }

  /// <summary>
  /// Rounds the input value to the specified decimal place.</summary>
  internal class RoundFormatter : FormatterBase, IFormatter {
    public string GetDocumentation() {
return "<mirorel:info title='[rss:attr | " + StringUtil.Id(this) + "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'>" +
"<ns prefix=Math             name=http://www.scripting.example/formatters/math />" +
"<input name='value' desc='The optional number of decimal places. Default is 2.' default='2' />" +
"<output desc='Result of rounding the attribute value to the specified number of decimal places.'/>" +
"</mirorel:info>";
    }
 
    public override string Evaluate(string attr, string[] param) {
      int num = 2;
      // The number of decimal places defaults to 2, and the attribute is read as a double with 0
      // as the fallback.
      if (param != null && param.Length > 0) { num = StringUtil.ToInteger(param[0], 2); }
      // The value is scaled by 10^num, rounded to a whole number, then scaled back. Math.Round
      // rounds halves to even, so 0.125 with 2 gives 12.5, then 12, then 0.12. A negative num
      // rounds to tens: 123 with -1 gives 120.
      return StringUtil.ToString( 
        Math.Round((StringUtil.ToDouble(attr, 0) * Math.Pow(10, num)))/ Math.Pow(10, num));
    }
  }
}
