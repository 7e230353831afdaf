using System;
using System.Text;
using System.Text.RegularExpressions;

using EvdeFen.Sql;

namespace ODataProvider {
    // The text functions of FunctionRegistry (J to Y) that have no class in the first commit, in
    // the pattern of the functions beside them: null in, null out; matches ignore case under the
    // current culture, as ENDSWITH and INDEXOF do; positions given to or returned by SQL count from 1.

    internal class UpperFunction : SqlFunctionBase {
        public UpperFunction() : base("UPPER", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : converter.GetValueAsString(args[0], "").ToUpper();
        }
    }

    internal class LowerFunction : SqlFunctionBase {
        public LowerFunction() : base("LOWER", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : converter.GetValueAsString(args[0], "").ToLower();
        }
    }

    /// <summary>The length without the trailing blanks.</summary>
    internal class LenFunction : SqlFunctionBase {
        public LenFunction() : base("LEN", 11, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : (object)converter.GetValueAsString(args[0], "").TrimEnd(' ').Length;
        }
    }

    internal class LTrimFunction : SqlFunctionBase {
        public LTrimFunction() : base("LTRIM", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : converter.GetValueAsString(args[0], "").TrimStart();
        }
    }

    internal class RTrimFunction : SqlFunctionBase {
        public RTrimFunction() : base("RTRIM", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : converter.GetValueAsString(args[0], "").TrimEnd();
        }
    }

    internal class TrimFunction : SqlFunctionBase {
        public TrimFunction() : base("TRIM", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : converter.GetValueAsString(args[0], "").Trim();
        }
    }

    /// <summary>The character of a Unicode code.</summary>
    internal class NCharFunction : SqlFunctionBase {
        public NCharFunction() : base("NCHAR", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            int code = converter.GetValueAsInt(args[0], -1);
            return code < 0 || code > 0x10FFFF ? null : char.ConvertFromUtf32(code);
        }
    }

    /// <summary>The Unicode code of the first character, null for an empty text.</summary>
    internal class UnicodeFunction : SqlFunctionBase {
        public UnicodeFunction() : base("UNICODE", 11, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            string text = IsNullArgument(args[0]) ? "" : converter.GetValueAsString(args[0], "");
            return text.Length == 0 ? null : (object)char.ConvertToUtf32(text, 0);
        }
    }

    /// <summary>The four-character Soundex code: the first letter, then the digits of the next consonant sounds.</summary>
    internal class SoundexFunction : SqlFunctionBase {
        private const string Codes = "01230120022455012623010202";

        public SoundexFunction() : base("SOUNDEX", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            char last = '0';
            foreach (char ch in converter.GetValueAsString(args[0], "").ToUpperInvariant()) {
                if (ch < 'A' || ch > 'Z') {
                    continue;
                }
                char code = Codes[ch - 'A'];
                if (sb.Length == 0) {
                    sb.Append(ch);
                } else if (code != '0' && code != last) {
                    sb.Append(code);
                }
                // H and W do not part two letters of the same code; vowels do.
                if (ch != 'H' && ch != 'W') {
                    last = code;
                }
                if (sb.Length == 4) {
                    break;
                }
            }
            return sb.Length == 0 ? "" : sb.ToString().PadRight(4, '0');
        }
    }

    internal class SpaceFunction : SqlFunctionBase {
        public SpaceFunction() : base("SPACE", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            int n = converter.GetValueAsInt(args[0], 0);
            return n < 0 ? null : new string(' ', n);
        }
    }

    /// <summary>The position (from 1) of the first match of a LIKE pattern (% and _), 0 when none.</summary>
    internal class PatIndexFunction : SqlFunctionBase {
        public PatIndexFunction() : base("PATINDEX", 11, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string pattern = converter.GetValueAsString(args[0], "");
            string text = converter.GetValueAsString(args[1], "");
            string regex = Regex.Escape(pattern.Trim('%')).Replace("_", ".").Replace("%", ".*?");
            regex = (pattern.StartsWith("%") ? "" : "^") + regex + (pattern.EndsWith("%") ? "" : "$");
            Match m = Regex.Match(text, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return m.Success ? m.Index + 1 : 0;
        }
    }

    /// <summary>A number as right-aligned text of the given length (10) and decimals (0); stars when it does not fit.</summary>
    internal class StrFunction : SqlFunctionBase {
        public StrFunction() : base("STR", 16, 1, 3) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            double value = converter.GetValueAsDouble(args[0], 0);
            int length = args.Length > 1 ? converter.GetValueAsInt(args[1], 10) : 10;
            int decimals = args.Length > 2 ? Math.Min(16, Math.Max(0, converter.GetValueAsInt(args[2], 0))) : 0;
            if (length <= 0) {
                return null;
            }
            string text = Math.Round(value, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture);
            if (text.Length > length) {
                // Decimals are dropped first; a whole part that does not fit gives stars.
                string whole = Math.Round(value, 0, MidpointRounding.AwayFromZero).ToString("F0", System.Globalization.CultureInfo.InvariantCulture);
                if (whole.Length > length) {
                    return new string('*', length);
                }
                text = Math.Round(value, Math.Max(0, length - whole.Length - 1), MidpointRounding.AwayFromZero).ToString("F" + Math.Max(0, length - whole.Length - 1), System.Globalization.CultureInfo.InvariantCulture);
            }
            return text.PadLeft(length);
        }
    }

    /// <summary>The text between delimiters ([ ] by default, or the given quote character), the closing one doubled inside.</summary>
    internal class QuoteNameFunction : SqlFunctionBase {
        public QuoteNameFunction() : base("QUOTENAME", 16, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            string text = converter.GetValueAsString(args[0], "");
            string quote = args.Length > 1 ? converter.GetValueAsString(args[1], "[") : "[";
            if (text.Length > 128 || quote.Length != 1) {
                return null;
            }
            int i = "[]()<>{}'\"`".IndexOf(quote[0]);
            if (i < 0) {
                return null;
            }
            char open = i < 8 ? "[]()<>{}"[i & ~1] : quote[0];
            char close = i < 8 ? "[]()<>{}"[i | 1] : quote[0];
            return open + text.Replace(close.ToString(), new string(close, 2)) + close;
        }
    }

    /// <summary>STUFF(text, start, length, insert): deletes length characters from start (from 1) and inserts the new text there.</summary>
    internal class StuffFunction : SqlFunctionBase {
        public StuffFunction() : base("STUFF", 16, 4, 4) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1]) || IsNullArgument(args[2])) {
                return null;
            }
            string text = converter.GetValueAsString(args[0], "");
            int start = converter.GetValueAsInt(args[1], 0);
            int length = converter.GetValueAsInt(args[2], 0);
            if (start < 1 || start > text.Length || length < 0) {
                return null;
            }
            string insert = IsNullArgument(args[3]) ? "" : converter.GetValueAsString(args[3], "");
            return text.Substring(0, start - 1) + insert + text.Substring(Math.Min(text.Length, start - 1 + length));
        }
    }

    internal class ReplaceFunction : SqlFunctionBase {
        public ReplaceFunction() : base("REPLACE", 16, 3, 3) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1]) || IsNullArgument(args[2])) {
                return null;
            }
            string text = converter.GetValueAsString(args[0], "");
            string search = converter.GetValueAsString(args[1], "");
            return search.Length == 0 ? text : text.Replace(search, converter.GetValueAsString(args[2], ""), StringComparison.CurrentCultureIgnoreCase);
        }
    }

    internal class ReplicateFunction : SqlFunctionBase {
        public ReplicateFunction() : base("REPLICATE", 16, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            int n = converter.GetValueAsInt(args[1], 0);
            if (n < 0) {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            string text = converter.GetValueAsString(args[0], "");
            for (int i = 0; i < n; i++) {
                sb.Append(text);
            }
            return sb.ToString();
        }
    }

    internal class LeftFunction : SqlFunctionBase {
        public LeftFunction() : base("LEFT", 16, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string text = converter.GetValueAsString(args[0], "");
            int n = converter.GetValueAsInt(args[1], 0);
            if (n < 0) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid length parameter passed to the {0} function.", GetName()));
            }
            return text.Substring(0, Math.Min(n, text.Length));
        }
    }

    internal class RightFunction : SqlFunctionBase {
        public RightFunction() : base("RIGHT", 16, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string text = converter.GetValueAsString(args[0], "");
            int n = converter.GetValueAsInt(args[1], 0);
            if (n < 0) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid length parameter passed to the {0} function.", GetName()));
            }
            return text.Substring(text.Length - Math.Min(n, text.Length));
        }
    }

    internal class ReverseFunction : SqlFunctionBase {
        public ReverseFunction() : base("REVERSE", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            char[] chars = converter.GetValueAsString(args[0], "").ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }

    /// <summary>1 when the text starts with the other (ignoring case), else 0; as ENDSWITH.</summary>
    internal class StartsWithFunction : SqlFunctionBase {
        public StartsWithFunction() : base("STARTSWITH", 11, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return 0;
            }
            return converter.GetValueAsString(args[0], "").StartsWith(converter.GetValueAsString(args[1], ""), StringComparison.CurrentCultureIgnoreCase) ? 1 : 0;
        }
    }

    /// <summary>SUBSTRING(text, start [, length]): start counts from 1; a start before 1 eats into the length.</summary>
    internal class SubstringFunction : SqlFunctionBase {
        public SubstringFunction() : base("SUBSTRING", 16, 2, 3) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string text = converter.GetValueAsString(args[0], "");
            long start = converter.GetValueAsInt(args[1], 1);
            long end = args.Length > 2 ? start + converter.GetValueAsInt(args[2], 0) : long.MaxValue;
            if (args.Length > 2 && end < start) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid length parameter passed to the {0} function.", GetName()));
            }
            int from = (int)Math.Min(text.Length, Math.Max(1, start) - 1);
            int to = (int)Math.Min(text.Length, Math.Max(1, end) - 1);
            return to <= from ? "" : text.Substring(from, to - from);
        }
    }

    internal class ToStringFunction : SqlFunctionBase {
        public ToStringFunction() : base("TOSTRING", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : converter.GetValueAsString(args[0], null);
        }
    }

    /// <summary>LOCATE(search, text [, start]): the position (from 1) of search in text from start, 0 when absent.</summary>
    internal class LocateFunction : SqlFunctionBase {
        public LocateFunction() : base("LOCATE", 11, 2, 3) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string text = converter.GetValueAsString(args[1], "");
            int start = args.Length > 2 ? converter.GetValueAsInt(args[2], 1) : 1;
            if (start < 1 || start > text.Length + 1) {
                return 0;
            }
            return IndexOfFunction.FindIndex(text, converter.GetValueAsString(args[0], ""), start - 1) + 1;
        }
    }

    /// <summary>POSITION(search IN text), read as its two arguments: LOCATE without a start.</summary>
    internal class PositionFunction : SqlFunctionBase {
        public PositionFunction() : base("POSITION", 11, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return new LocateFunction().Evaluate(context, args);
        }
    }

    /// <summary>MASK(text, character [, start [, end]]): the characters from start to end (from 0, the whole text by default) replaced by the mask character.</summary>
    internal class MaskFunction : SqlFunctionBase {
        public MaskFunction() : base("MASK", 16, 2, 4) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            char[] chars = converter.GetValueAsString(args[0], "").ToCharArray();
            string mask = converter.GetValueAsString(args[1], "*");
            int start = args.Length > 2 ? Math.Max(0, converter.GetValueAsInt(args[2], 0)) : 0;
            int end = args.Length > 3 ? Math.Min(chars.Length - 1, converter.GetValueAsInt(args[3], chars.Length - 1)) : chars.Length - 1;
            for (int i = start; i <= end && mask.Length > 0; i++) {
                chars[i] = mask[0];
            }
            return new string(chars);
        }
    }

    /// <summary>SPLIT(text, delimiter, n): the n-th part (from 1) of the text cut at the delimiter, null past the last.</summary>
    internal class SplitFunction : SqlFunctionBase {
        public SplitFunction() : base("SPLIT", 16, 3, 3) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string[] parts = converter.GetValueAsString(args[0], "").Split(converter.GetValueAsString(args[1], ","));
            int n = converter.GetValueAsInt(args[2], 1);
            return n < 1 || n > parts.Length ? null : parts[n - 1];
        }
    }

    /// <summary>-1, 0 or 1 as the first text sorts before, with or after the second (ordinal).</summary>
    internal class StringCompareFunction : SqlFunctionBase {
        public StringCompareFunction() : base("STRING_COMPARE", 11, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            return Math.Sign(string.CompareOrdinal(converter.GetValueAsString(args[0], ""), converter.GetValueAsString(args[1], "")));
        }
    }
}
