/*
 * Applies a regular expression to the attribute value and returns one match, chosen by an optional
 * index, as the whole match, one group, or all groups joined by commas. Options are read from free
 * text. Five empty subclasses alongside reuse other formatters unchanged.
 */
using System.Text.RegularExpressions;
using System;
using System.Linq;

namespace SqlFunctions {
  internal class RegexMatchFormatter : AttributeFormatterBase, TableLoader {

    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='pattern' desc='The regular expression pattern to match.' required='true' /><input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/><input name='option'  desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' /><input name='group'   desc='The named group of the match to return.  Only valid if a name is provided in the regex.  Setting this value to \\'all\\' will return a comma-seperated list of all group matches in the specified index.' /><output                     desc='The result of the regular expression match.'/></mirorel:info>";
    } // GetHelp

    public override string Format(string value, string[] args) {
      // Searches the string represented by the attribute value for an occurrence of
      //  the regular expression supplied in the pattern parameter.

      if (args.Length < 1)
        throw new ProviderException(StringUtil2.Qx(this), "You must set at least one parameter.");
      // When StringUtil2.ge(value) holds, the value is returned before the pattern is examined.
      if (StringUtil2.ge(value))
        return value;
      if (StringUtil2.ge(args[0]))
        return "";

      // -1 means no index was given and selects the single Regex.Match path. A negative result
      // from StringUtil2.z takes the same path.
      int index = -1;
      if (args.Length > 1) {
        index = StringUtil2.z(args[1], 0);
      }

      RegexOptions options = RegexOptions.None;
      if (args.Length > 2) {
        // Options are found by substring search in the lowered text, so any separator works and
        // "IgnoreCase,Multiline" sets both flags.
        string optionText = (args[2]).ToLower();
        if (optionText.IndexOf("singleline") >= 0) {
          options = options | RegexOptions.Singleline;
        }
        if (optionText.IndexOf("multiline") >= 0) {
          options = options | RegexOptions.Multiline;
        }
        if (optionText.IndexOf("ignorecase") >= 0) {
          options = options | RegexOptions.IgnoreCase;
        }
        if (optionText.IndexOf("ignorepatternwhitespace") >= 0) {
          options = options | RegexOptions.IgnorePatternWhitespace;
        }
      }

      string group = null;
      if (args.Length > 3) {
        group = args[3];
      }


      if (index < 0) {
        // A failed Match has an empty Value, so a pattern that does not match returns "".
        return FormatMatch(Regex.Match(value, args[0], options), group);
      }
      else {
        Regex regex = new Regex(args[0], options);
        MatchCollection matches = regex.Matches(value);

        // An index past the last match returns "" instead of throwing.
        if (index >= matches.Count)
          return "";

        return FormatMatch(matches[index], group);
      }
    }

    private string FormatMatch(Match match, string group) {
      if (StringUtil2.ge(group))
        return match.Value;

      // The "all" form includes group 0, the whole match: "(a)(b)" on "ab" returns "ab,a,b".
      if (StringUtil2.cF(group, "all")) {
        int count = match.Groups.Count;
        TextBuilder builder = new TextBuilder();
        for (int i = 0; i < count; i++) {
          builder.Append(match.Groups[i].Value);
          if (i < count - 1)
            builder.Append(',');
        }
        return builder.ToString();
      }

      // When StringUtil2.Qk(group) holds, the group is looked up by the number from StringUtil2.z;
      // otherwise it is looked up by name.
      if (StringUtil2.Qk(group)) {
        int groupIndex = StringUtil2.z(group, 0);
        return match.Groups[groupIndex].Value;
      }

      return match.Groups[group].Value;
    }
  } // RegexMatchFormatter


  /// <summary>
  /// Empty subclass taking all behaviour from AddFormatter; its constructor does nothing.
  /// </summary>
  internal class RegexVariant : AddFormatter {
    public RegexVariant() {
    }
  } // RegexVariant


  /// <summary>
  /// Empty subclass taking all behaviour from ModulusFormatter.
  /// </summary>
  internal class ModulusVariant : ModulusFormatter {
    public ModulusVariant() {
    }
  } // ModulusVariant



  /// <summary>
  /// Empty subclass taking all behaviour from PowerFormatter.
  /// </summary>
  internal class PowerVariant : PowerFormatter {
    public PowerVariant() {
    }
  } // PowerVariant


  /// <summary>
  /// Empty subclass taking all behaviour from RoundFormatter.
  /// </summary>
  internal class RoundVariant : RoundFormatter {
    public RoundVariant() {
    }
  } // RoundVariant


  /// <summary>
  /// Empty subclass taking all behaviour from SubtractFormatter.
  /// </summary>
  internal class TextFormatterVariant : SubtractFormatter {
    public TextFormatterVariant() {
    }
  } // TextFormatterVariant
} // SqlFunctions
