/*
 * Implements a set of string formatters, each turning one attribute value plus an array of string
 * arguments into a result string. Callers go through Format(string[] values, string[] args) on one
 * of two abstract bases. The base insists on exactly one value, passes it to the subclass's
 * single-value Format, and rewraps any exception as a ProviderException named after the class.
 * AttributeFormatterBase also rejects a null value, so its subclasses call string members on value
 * directly; FormatterBase2 does not. Number, boolean and date parsing, hex encoding and several
 * text operations are delegated to StringUtil2 and DateValue.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{

	internal class RSplitFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></mirorel:info>";
		}
		/// <summary>
		/// Picks one token from the split value, counting from the right for positive indexes. A
		/// failed parse of the second argument falls back to index 1, the rightmost token. Any
		/// index outside the token range yields an empty string rather than an exception.
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 2) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set two paramters.");
			}
			int index = StringUtil2.ToInt(args[1], 1);
			// Index 0 has no token in either direction, and an empty value has nothing to split,
			// so both end here.
			if (index == 0 || StringUtil2.IsNullOrEmpty(value)) {
				return "";
			}
			// An empty first argument falls back to a single space as the delimiter.
			string delimiter = (StringUtil2.IsNullOrEmpty(args[0]) ? " " : args[0]);
			string[] tokens = StringUtil2.Split(value, false, delimiter);
			int count = tokens.Length;
			// A positive index counts from the right. With tokens a,b,c (count 3), index 1 maps to
			// array slot 3-1=2 ("c") and index 3 maps to slot 0 ("a").
			if (index >= 1 && index <= count) {
				index = count - index;
			} else {
				// A negative index counts from the left and is accepted while count+index >= 0.
				// With count 3, index -1 maps to slot -1-(-1)=0 ("a") and -3 maps to slot 2 ("c");
				// index -4 fails the check and returns "".
				if (!(index < 0 && count + index >= 0)) {
					return "";
				}
				index = -1 - index;
			}
			return tokens[index];
		}
	}
	internal class SubstringFromRightFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' /><input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/><output desc='The substring.'/></mirorel:info>";
		}
		/// <summary>
		/// Here start is the number of characters dropped from the right end, not a position. For
		/// "abcdef" with start 2 and no length, the result is Substring(0, 4) = "abcd". With length
		/// 3, length becomes min(6, 2+3)=5 and the result is Substring(6-5, 5-2) = "bcd", the three
		/// characters ending two before the end.
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set one parameter.");
			}
			int start = StringUtil2.ToInt(args[0], 0);
			// A missing or unparsable second argument becomes -1, which selects the no-length
			// branch below.
			int length = ((args.Length <= 1) ? (-1) : StringUtil2.ToInt(args[1], -1));
			// A negative start, or a start at or past the value's length, returns the value
			// unchanged.
			if (start >= 0 && value.Length > start) {
				if (length < 0) {
					value = value.Substring(0, value.Length - start);
				} else {
					// Capping at value.Length keeps the substring inside the string. For "abcdef"
					// with start 2 and length 10, length becomes 6 and the result is Substring(0,
					// 4) = "abcd".
					length = Math.Min(value.Length, start + length);
					value = value.Substring(value.Length - length, length - start);
				}
			}
			return value;
		}
	}
	internal class S3LinkFormatter : FormatterBase2, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Amazon.' required=true /><input name=accesskey   desc='The access key used to access Amazon.' required=true /><input name=bucket      desc='The bucket used to access Amazon.' required=true /><input name=path        desc='The path within the bucket for your Amazon account.' required=true /><output desc='The link required for S3.'/></mirorel:info>";
		}
		/// <summary>
		/// The attribute value is not used; the link is built only from the arguments in the order
		/// sharedkey, accesskey, bucket, path. Because this class derives from FormatterBase2,
		/// value may even be null here.
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 4) {
				throw new ProviderException("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
			}
			return "s3://" + args[2] + ".s3.amazonaws.com/" + args[3] + "?SharedKey=" + args[0] + "&AccessKey=" + args[1];
		}
	}
	internal class Sha1HashFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></mirorel:info>";
		}
		/// <summary>
		/// Hashes the UTF-8 bytes of the value. The first argument selects the encoding: missing,
		/// true or unparsable (ToBool defaults to true) gives Base64, and false gives the hex form
		/// from StringUtil2.EncodeHex.
		/// </summary>
		public override string Format(string value, string[] args) {
			string input = value;
			byte[] hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
			// Checking args.Length == 0 first prevents reading args[0] from an empty array.
			if (args.Length == 0 || StringUtil2.ToBool(args[0], true)) {
				return Convert.ToBase64String(hash);
			}
			return StringUtil2.GetString(StringUtil2.EncodeHex(hash, true));
		}
	}
	internal class Sha2HashFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | sha2hash([algorithm][,encodetobase64])]' desc='Computes the SHA-2 hash of the attribute value.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='algorithm' desc='The algorithm name of the sha2 function. Default is SHA-256.' values='SHA-256, SHA-384, SHA-512' def='SHA-256' /><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><output desc='The base 64 encoded SHA2 hash.'/></mirorel:info>";
		}
		/// <summary>
		/// Hashes the UTF-8 bytes of the value with the SHA-2 variant named by the first argument.
		/// The second argument picks Base64 or hex output, the same way the SHA-1 formatter uses
		/// its first.
		/// </summary>
		public override string Format(string value, string[] args) {
			string input = value;
			string algorithm = "SHA-256";
			// A missing or empty first argument keeps the SHA-256 default.
			if (args.Length != 0 && !StringUtil2.IsNullOrEmpty(args[0])) {
				algorithm = args[0];
			}
			HashAlgorithm hashAlgorithm;
			// Names are compared case-insensitively, so "sha-384" also matches. Any other name,
			// such as "SHA256" without the hyphen, reaches the throw below.
			if (StringUtil2.EqualsIgnoreCase("SHA-256", algorithm)) {
				hashAlgorithm = SHA256.Create();
			} else if (StringUtil2.EqualsIgnoreCase("SHA-384", algorithm)) {
				hashAlgorithm = SHA384.Create();
			} else {
				if (!StringUtil2.EqualsIgnoreCase("SHA-512", algorithm)) {
					throw new ProviderException(StringUtil2.GetClassName(this), "The algorithm [" + algorithm + "] is not supported.");
				}
				hashAlgorithm = SHA512.Create();
			}
			byte[] hash = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input));
			// args.Length <= 1 short-circuits so args[1] is read only when it exists, and Base64
			// is the default.
			if (args.Length <= 1 || StringUtil2.ToBool(args[1], true)) {
				return Convert.ToBase64String(hash);
			}
			return StringUtil2.GetString(StringUtil2.EncodeHex(hash, true));
		}
	}
	/// <summary>
	/// Base for formatters that accept a null attribute value. The snowflake and S3 link formatters
	/// derive from it and ignore value.
	/// </summary>
	internal abstract class FormatterBase2 {
		/// <summary>
		/// Evaluate is only an alias for the array overload of Format.
		/// </summary>
		public string Evaluate(string[] values, string[] args) { return Format(values, args); }
		/// <summary>
		/// Enforces exactly one value and delegates to the subclass. The catch rewraps every
		/// exception, including the two ProviderExceptions thrown just above, into a new
		/// ProviderException carrying the class name and StringUtil2.GetMessage of the original.
		/// </summary>
		public string Format(string[] values, string[] args) {
			try {
				// Multi-valued attributes are refused here, so subclasses never see more than one
				// value.
				if (values.Length > 1) {
					throw new ProviderException(StringUtil2.GetClassName(this), "This formatter accepts only single valued attributes.");
				}
				if (values.Length < 1) {
					throw new ProviderException(StringUtil2.GetClassName(this), "Attribute value is required.");
				}
				return Format(values[0], args);
			} catch (Exception ex) {
				throw new ProviderException(StringUtil2.GetClassName(this), StringUtil2.GetMessage(ex));
			}
		}

		/// <summary>
		/// Receives the single attribute value, which may be null under this base.
		/// </summary>
		public abstract string Format(string value, string[] args);
	}
	/// <summary>
	/// Same contract as FormatterBase2, except that a null first value is also rejected. Subclasses
	/// may therefore use value.Length, value.Trim() and similar without a null check.
	/// </summary>
	internal abstract class AttributeFormatterBase
	{
		public string Evaluate(string[] values, string[] args) { return Format(values, args); }
		public string Format(string[] values, string[] args) {
			try {
				if (values.Length > 1) {
					throw new ProviderException(StringUtil2.GetClassName(this), "This formatter accepts only single valued attributes.");
				}
				// An empty array and a null first element both count as a nonexistent attribute
				// and get the same message.
				if (values.Length < 1 || values[0] == null) {
					throw new ProviderException(StringUtil2.GetClassName(this), "The attribute does not exist. This formatter cannot be called with nonexistent attributes.");
				}
				return Format(values[0], args);
			} catch (Exception ex) {
				throw new ProviderException(StringUtil2.GetClassName(this), StringUtil2.GetMessage(ex));
			}
		}

		public abstract string Format(string value, string[] args);
	}
	internal class SnowflakeFormatter : FormatterBase2, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | snowflake([dataCenterId][,workerId])]' desc='Get next Snowflake unique Id.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='dataCenterId' desc='The Data Center Id.' def='0' /><input name='workerId' desc='The Worker Id.' def='0' /><output desc='The next Snowflake unique Id.'/></mirorel:info>";
		}
		/// <summary>
		/// Ignores value and produces a number from StringUtil2.NextSnowflakeId. Both ids default
		/// to 0, and an unparsable argument also falls back to 0 through ToInt's default. The long
		/// result is rendered with StringUtil2.FormatLong.
		/// </summary>
		public override string Format(string value, string[] args) {
			int dataCenterId = 0;
			int workerId = 0;
			// Unlike most formatters here, this one tolerates a null args array.
			if (args != null) {
				if (args.Length != 0) {
					dataCenterId = StringUtil2.ToInt(args[0], dataCenterId);
				}
				if (args.Length > 1) {
					workerId = StringUtil2.ToInt(args[1], workerId);
				}
			}
			return StringUtil2.FormatLong(StringUtil2.NextSnowflakeId(dataCenterId, workerId));
		}
	}
	/// <summary>
	/// Adds nothing to SplitTokenFormatter, so it behaves exactly like that class under another
	/// name.
	/// </summary>
	internal class PlainFormatter : SplitTokenFormatter
	{
	}
	internal class SqlEscapeFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute value.'/></mirorel:info>";
		}
		/// <summary>
		/// Rewrites the value as an SQL expression. Runs of ordinary characters become quoted
		/// literals, and each tab, newline, carriage return, apostrophe or semicolon becomes a
		/// character expression, all joined by the dialect's concatenation operator. Traced for
		/// "it's" in the default dialect, the result is 'it' + CHAR(39) + 's'. When the value ends
		/// with one of the special characters, the result keeps a trailing space, as in 'a' +
		/// CHAR(59) for "a;".
		/// </summary>
		public override string Format(string value, string[] args) {
			int dbType = 0;
			// Only a first argument equal to "sqlite", ignoring case, selects dialect 1; every
			// other value keeps dialect 0.
			if (args != null && args.Length != 0 && args[0].ToLower().Equals("sqlite")) {
				dbType = 1;
			}
			bool quote = true;
			// A second argument of "false", ignoring case, drops the quote marks around literal
			// runs, leaving the text bare between separators.
			if (args != null && args.Length > 1 && args[1].ToLower().Equals("false")) {
				quote = false;
			}
			// An empty value yields an empty quoted literal '' or, without quoting, an empty
			// string, since the loop below would produce nothing.
			if (value.Length == 0) {
				if (!quote) {
					return "";
				}
				return "''";
			}
			string separator = "";
			// Dialect 0 joins pieces with + and dialect 1 with ||.
			switch (dbType) {
				case 0:
					separator = "+";
					break;
				case 1:
					separator = "||";
					break;
			}
			string result = "";
			bool inLiteral = false;
			for (int i = 0; i < value.Length; i++) {
				char c = value[i];
				// These five characters are never copied into the output as-is. Each is emitted
				// through EscapeChar as its own term.
				switch (c) {
					case '\t':
					case '\n':
					case '\r':
					case '\'':
					case ';':
						// An open literal must be closed before the escape term is appended,
						// otherwise the term would land inside the quotes.
						if (inLiteral) {
							result += (quote ? "' " : " ");
							inLiteral = false;
						}
						// A separator is needed only when something precedes the term, so a value
						// that starts with a special character does not begin with an operator.
						if (result.Length > 0) {
							result = result + separator + " ";
						}
						result = result + EscapeChar(c, dbType) + " ";
						continue;
				}
				// Starting a new literal after an escape term or at the beginning needs the same
				// separator and opening quote logic.
				if (!inLiteral) {
					if (result.Length > 0) {
						result = result + separator + " ";
					}
					if (quote) {
						result += "'";
					}
					inLiteral = true;
				}
				result = result + c;
			}
			// Closes the last literal if the value ended on an ordinary character.
			if (inLiteral & quote) {
				result += "'";
			}
			return result;
		}
		/// <summary>
		/// Dialect 0 yields CHAR(n) with the decimal code and dialect 1 yields an x'HH' hex
		/// literal; any other dialect gives an empty string. For ';' these are CHAR(59) and x'3B'.
		/// </summary>
		private string EscapeChar(char c, int dbType) {
			switch (dbType) {
				default:
					return "";
				case 0:
					return "CHAR(" + (int)c + ")";
				case 1:
					// The byte cast keeps the low 8 bits of the char. For the five characters
					// routed here, all below 128, that is the full code.
					byte code = (byte)c;
					return "x'" + hexDigits[(int)(code >> 4) & 0xF].ToString() + hexDigits[code & 0xF].ToString() + "'";
			}
		}

		/// <summary>
		/// Lookup from a 4-bit value to its uppercase hex digit.
		/// </summary>
		private static char[] hexDigits = new char[16]
		{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F'
		};
	}
	internal class SquareRootFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The square root of the attribute value.'/></mirorel:info>";
		}
		/// <summary>
		/// An unparsable value is treated as 0.0. A negative number gives NaN from Math.Sqrt, and
		/// that NaN is passed on to FormatDouble.
		/// </summary>
		public override string Format(string value, string[] args) {
			return StringUtil2.FormatDouble(Math.Sqrt(StringUtil2.ToDouble(value, 0.0)));
		}
	}
	internal class StartsWithFormatter2 : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
		}
		/// <summary>
		/// Returns the caller's strings, not a boolean. With no second or third argument they
		/// default to "true" and "false". The test uses string.StartsWith(string), which compares
		/// using the current culture.
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set one parameter.");
			}
			string ifTrue = ((args != null && args.Length > 1) ? args[1] : "true");
			string ifFalse = ((args != null && args.Length > 2) ? args[2] : "false");
			if (!value.StartsWith(args[0])) {
				return ifFalse;
			}
			return ifTrue;
		}
	}
	internal class StripHtmlFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Returns the string with any HTML markup removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='Returns the original string with any HTML markup removed.'/></mirorel:info>";
		}
		/// <summary>
		/// Repeatedly removes the span from the first '&lt;' to the next '&gt;' after it,
		/// rescanning from the start after each removal. "a&lt;b&gt;c&lt;/b&gt;" becomes "ac". Text
		/// between a stray '&lt;' and the next '&gt;' is removed as well: "x &lt; y &lt;b&gt;z"
		/// becomes "x z".
		/// </summary>
		public override string Format(string value, string[] args) {
			string result = value;
			if (value.Length > 0) {
				int openIndex = result.IndexOf('<');
				int closeIndex = openIndex < 0 ? -1 : result.IndexOf('>', openIndex);
				// The loop stops once no '<' remains or the remaining '<' has no later '>'. The
				// rest of the string, from that '<' on, is then kept.
				while (openIndex >= 0 && closeIndex > 0 && closeIndex > openIndex) {
					result = result.Substring(0, openIndex) + result.Substring(closeIndex + 1);
					openIndex = result.IndexOf('<');
					closeIndex = openIndex < 0 ? -1 : result.IndexOf('>', openIndex);
				}
			}
			return result;
		}
	}
	internal class SubstringFormatter2 : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts.' required='true' /><input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/><output desc='The substring.'/></mirorel:info>";
		}
		/// <summary>
		/// Takes a left-based substring with an optional length. For "abcdef", arguments 2 and 3
		/// give "cde", and 2 and 10 give "cdef".
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set one parameter.");
			}
			if (StringUtil2.IsNullOrEmpty(value)) {
				return "";
			}
			int start = StringUtil2.ToInt(args[0], 0);
			// A negative start is clamped to 0 rather than rejected.
			if (start < 0) {
				start = 0;
			}
			// A start at or past the end returns "" instead of letting Substring throw.
			if (start >= value.Length) {
				return "";
			}
			int end = -1;
			if (args.Length > 1) {
				end = StringUtil2.ToInt(args[1], -1);
			}
			// A length of 0 returns "", and a negative or unparsable length selects the rest of
			// the string.
			if (end == 0) {
				return "";
			}
			if (end < 0) {
				return value.Substring(start);
			}
			// Here end turns from a length into an exclusive end index clipped to the string. For
			// "abcdef", start 2 and length 10 give end 6 and Substring(2, 4).
			end = Math.Min(value.Length, start + end);
			return value.Substring(start, end - start);
		}
	}
	internal class SubtractFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></mirorel:info>";
		}
		/// <summary>
		/// Subtracts the first argument, default 1, from the numeric value. An unparsable value
		/// counts as 0 and an unparsable argument as 1, so "10" with "3" gives 7 and "abc" with no
		/// argument gives -1.
		/// </summary>
		public override string Format(string value, string[] args) {
			double subtrahend = 1.0;
			if (args != null && args.Length != 0) {
				subtrahend = StringUtil2.ToDouble(args[0], 1.0);
			}
			return StringUtil2.FormatDouble(StringUtil2.ToDouble(value, 0.0) - subtrahend);
		}
	}
	internal class LettersOnlyFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Returns only the letters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A string of letters.'/></mirorel:info>";
		}
		/// <summary>
		/// Keeps only ASCII letters. Accented or other non-ASCII letters, digits and spaces are
		/// dropped, and an empty value gives "".
		/// </summary>
		public override string Format(string value, string[] args) {
			string result = "";
			char[] chars = value.ToCharArray();
			for (int i = 0; i < chars.Length; i++) {
				char c = chars[i];
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) {
					result += c;
				}
			}
			return result;
		}
	}
	internal class AlphanumericFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Returns only the alphanumeric characters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An alphanumeric string.'/></mirorel:info>";
		}
		/// <summary>
		/// Keeps only ASCII letters and digits, so "a-1 é" becomes "a1".
		/// </summary>
		public override string Format(string value, string[] args) {
			string result = "";
			char[] chars = value.ToCharArray();
			for (int i = 0; i < chars.Length; i++) {
				char c = chars[i];
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) {
					result += c;
				}
			}
			return result;
		}
	}
	internal class AnchorFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "(url)]' desc='Creates a named anchor.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The named anchor.' /></mirorel:info>";
		}
		/// <summary>
		/// Uses the first argument as the anchor name and wraps the value as the anchor text.
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set one parameter.");
			}
			return "<a name=\"" + args[0] + "\">" + value + "</a>";
		}
	}
	internal class BoldFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Renders the text represented by the attribute value in bold typeface.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in bold typeface.' /></mirorel:info>";
		}
		/// <summary>
		/// Wraps the value in b tags unchanged.
		/// </summary>
		public override string Format(string value, string[] args) {
			return "<b>" + value + "</b>";
		}
	}
	internal class ToBoolFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | tobool([outputformat])]' desc='Returns the boolean as a string specified by the parameter outputformat.'><input name='outputformat' desc='The output format specifier. <false value>,<true value> . e.g. yes,no<output desc='The boolean value of the attribute formatted as specified.'/></mirorel:info>";
		}
		/// <summary>
		/// Parses the value as a boolean (default false) and maps it to one of two comma-separated
		/// choices, false first. With "no,yes" and a true value, the result is "yes". Each choice
		/// is trimmed, and parts after the second are ignored.
		/// </summary>
		public override string Format(string value, string[] args) {
			try {
				string outputFormat = null;
				if (args != null) {
					if (args.Length != 0) {
						outputFormat = args[0];
					} else {
						// With no arguments, the output is the plain strings "false" and "true".
						outputFormat = "false,true";
					}
				}
				bool flag = StringUtil2.ToBool(value, false);
				string[] choices = outputFormat.Split(new char[1]
				{
					','
				});
				// A format without a comma cannot name both outcomes, so it is refused. The catch
				// below rewraps this exception too.
				if (choices.Length < 2) {
					throw new ProviderException(StringUtil2.GetClassName(this), "The outputformat argument of tobool must be a comma separated string of <false value>,<true value>");
				}
				if (flag) {
					return choices[1].Trim();
				}
				return choices[0].Trim();
			} catch (Exception ex) {
				throw new ProviderException(StringUtil2.GetClassName(this), StringUtil2.GetMessage(ex));
			}
		}
	}
	internal class ToDateFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The current system date formatted as specified.'/></mirorel:info>";
		}
		/// <summary>
		/// Parses the value with an optional input format, passing DateValue.Now() along to
		/// ParseDate, then formats the result with the output format.
		/// </summary>
		public override string Format(string value, string[] args) {
			try {
				string outputFormat = null;
				string inputFormat = null;
				if (args != null) {
					if (args.Length != 0) {
						outputFormat = args[0];
					}
					if (args.Length > 1) {
						inputFormat = args[1];
					}
					// An empty output format falls back to the input format, so a date can be
					// reparsed and printed in the same pattern.
					if (StringUtil2.IsNullOrEmpty(outputFormat)) {
						outputFormat = inputFormat;
					}
				}
				return StringUtil2.ParseDate(value, DateValue.Now(), inputFormat).Format(outputFormat);
			} catch (Exception ex) {
				throw new ProviderException(StringUtil2.GetClassName(this), StringUtil2.GetMessage(ex));
			}
		}
	}
	internal class ToFileNameFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='A valid file name.'/></mirorel:info>";
		}
		/// <summary>
		/// Replaces each character from the nine-character list with '_', keeps the first 255
		/// characters, and lowercases the result. For "a:b.TXT" the result is "a_b.txt".
		/// </summary>
		public override string Format(string value, string[] args) {
			string name = value;
			char[] invalidChars = new char[9]
			{
				'"',
				':',
				'/',
				'*',
				'<',
				'>',
				'?',
				'\\',
				'|'
			};
			// The base class already rejects a null value, so this branch is reached only if
			// Format is called directly.
			if (name == null) {
				return null;
			}
			// A value made only of dots becomes the same number of underscores, so ".." gives
			// "__". An empty value also passes this test and returns "".
			if (name.Replace(".", "") == "") {
				string underscores = "";
				for (int i = 0; i < name.Length; i++) {
					underscores += "_";
				}
				return underscores;
			}
			if (name.Length > 255) {
				name = name.Substring(0, 255);
			}
			string result = "";
			int k = default(int);
			for (int j = 0; j < name.Length; j++) {
				// The inner loop leaves k at invalidChars.Length when no entry matched. The test
				// below relies on that to tell valid from invalid characters.
				for (k = 0; k < invalidChars.Length; k++) {
					if (name[j] == invalidChars[k]) {
						break;
					}
				}
				if (k != invalidChars.Length) {
					result += "_";
				} else {
					result += name[j];
				}
			}
			// ToLower uses the current culture, so the lowercasing of non-ASCII characters can
			// vary by machine.
			return result.ToLower();
		}
	}
	internal class ToFileTimeFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The datetime string converted to a valid file-time string.'/></mirorel:info>";
		}
		/// <summary>
		/// Same parsing as the date formatter, but the output always uses the "file" specifier of
		/// DateValue.Format.
		/// </summary>
		public override string Format(string value, string[] args) {
			try {
				string inputFormat = null;
				if (args != null && args.Length != 0) {
					inputFormat = args[0];
				}
				return StringUtil2.ParseDate(value, DateValue.Now(), inputFormat).Format("file");
			} catch (Exception ex) {
				throw new ProviderException(StringUtil2.GetClassName(this), StringUtil2.GetMessage(ex));
			}
		}
	}
	internal class ItalicFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Renders the text represented by the attribute value in italics.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in italic typeface.' /></mirorel:info>";
		}
		public override string Format(string value, string[] args) {
			// Wraps the value in i tags unchanged.
			return "<i>" + value + "</i>";
		}
	}
	internal class LinkFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
		}
		/// <summary>
		/// Builds an anchor whose href is the first argument and whose text is the value.
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set one parameter.");
			}
			// SecurityElement.Escape replaces the characters <, >, &, " and ' in the URL with
			// their XML entities. The link text is inserted as given.
			return "<a href=\"" + System.Security.SecurityElement.Escape(args[0]) + "\">" + value + "</a>";
		}
	}
	internal class ToLowerFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A lowercase version of the attribute value.'/></mirorel:info>";
		}
		public override string Format(string value, string[] args) {
			// Delegates to StringUtil2.ToLower.
			return StringUtil2.ToLower(value);
		}
	}
	internal class MailToFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='email' desc='The email address of the recipient.' required='true' /><input name='subject' desc='The optional default subject to use for the email.' /><output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
		}
		/// <summary>
		/// Builds a mailto link. A second argument adds "?subject=" with the escaped subject, so
		/// arguments "a@x" and "Hi" give href "mailto:a@x?subject=Hi".
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set at least one parameter.");
			}
			if (args.Length > 1) {
				return "<a href=\"mailto:" + System.Security.SecurityElement.Escape(args[0]) + "?subject=" + System.Security.SecurityElement.Escape(args[1]) + "\">" + value + "</a>";
			}
			return "<a href=\"mailto:" + System.Security.SecurityElement.Escape(args[0]) + "\">" + value + "</a>";
		}
	}
	internal class MonthNameFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><output desc='The name of the month.' /></mirorel:info>";
		}
		/// <summary>
		/// Maps 1 to 12 onto English month names, so "3" gives "March".
		/// </summary>
		public override string Format(string value, string[] args) {
			string[] months = new string[12]
			{
				"January",
				"February",
				"March",
				"April",
				"May",
				"June",
				"July",
				"August",
				"September",
				"October",
				"November",
				"December"
			};
			int month = StringUtil2.ToInt(value, 0);
			// Shifting to zero-based means an unparsable value (0) and values like 13 fall outside
			// the array. Those cases return the original string instead of a name.
			month--;
			if (month < 0 || month >= months.Length) {
				return value;
			}
			return months[month];
		}
	}
	internal class RadixFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | \" + Utilities.getClassName(this) + \"([outputformat][, inputformat])]' desc='Convert and radix base number to any other radix base number(between 2 and 36).'><input name='inputformat' desc=''/><input name='outputformat' desc=''/><output desc=''/></mirorel:info>";
		}
		/// <summary>
		/// Converts the value from the input radix (second argument, default 10) to the output
		/// radix (first argument, required). "ff" with arguments 2 and 16 parses to 255 and prints
		/// as "11111111".
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set at least one parameter.");
			}
			int outputRadix = StringUtil2.ToInt(args[0], 0);
			// Digits.Length / 2 is 36, the largest radix with a digit for every value.
			if (outputRadix < 2 || outputRadix > Digits.Length / 2) {
				throw new ProviderException(StringUtil2.GetClassName(this), "The radix base number must between 2 and 36.");
			}
			int inputRadix = ((args.Length <= 1) ? 10 : StringUtil2.ToInt(args[1], 10));
			if (inputRadix < 2 || inputRadix > Digits.Length / 2) {
				throw new ProviderException(StringUtil2.GetClassName(this), "The radix base number must between 2 and 36.");
			}
			// Parse and format errors are rewrapped with the class name, like the base's own
			// handling.
			try {
				long number = ParseRadix(value, inputRadix);
				return ToRadix(number, outputRadix);
			} catch (Exception ex) {
				throw new ProviderException(StringUtil2.GetClassName(this), StringUtil2.GetMessage(ex));
			}
		}
		/// <summary>
		/// Radix 10 goes through FormatLong. Other radixes peel digits off least significant first
		/// with % and /, collect them in digits, then pop them into builder. Math.Abs is needed
		/// because C# % keeps the dividend's sign, so -5 % 2 is -1.
		/// </summary>
		private string ToRadix(long number, int radix) {
			if (radix == 10) {
				return StringUtil2.FormatLong(number);
			}
			long remaining = number;
			ItemStack<string> digits = new ItemStack<string>();
			TextBuilder builder = new TextBuilder(0);
			while (remaining != 0) {
				digits.Push(Digits[(int)Math.Abs(remaining % radix)].ToString() ?? "");
				remaining /= radix;
			}
			// The sign is written once, before the digits, because each digit was taken as an
			// absolute value.
			if (number < 0) {
				builder.Append("-");
			}
			while (digits.Count() > 0) {
				builder.Append(digits.Pop());
			}
			// A zero input never enters the loop and leaves builder empty, so "0" is returned
			// explicitly.
			if (builder.Length() != 0) {
				return builder.ToString();
			}
			return "0";
		}
		/// <summary>
		/// Radix 10 uses StringUtil2.ToLong, where unparsable text becomes 0 instead of throwing.
		/// Other radixes are read right to left, with weight multiplied by the radix at each step.
		/// "1F" in radix 16 gives 15*1 + 1*16 = 31.
		/// </summary>
		private long ParseRadix(string value, int radix) {
			if (radix == 10) {
				return StringUtil2.ToLong(value, 0L);
			}
			char[] chars = value.ToCharArray();
			int length = chars.Length;
			long result = 0L;
			long weight = 1L;
			int half = Digits.Length / 2;
			for (int i = length - 1; i >= 0; i--) {
				// IndexOf returns the first match, so digits and uppercase letters land in 0..35
				// and lowercase letters in 36..71. Subtracting half folds lowercase onto the same
				// values, which makes parsing case-insensitive.
				int digit = Digits.IndexOf(chars[i]);
				if (digit >= half) {
					digit -= half;
				}
				// A character missing from Digits (-1), such as '-' or a space, or a digit too
				// large for the radix, throws. Non-decimal input therefore cannot carry a sign.
				if (digit < 0 || digit >= radix) {
					throw new ProviderException(StringUtil2.GetClassName(this), "Error parsing number [" + value + "].");
				}
				result += digit * weight;
				weight *= radix;
			}
			return result;
		}

		/// <summary>
		/// The uppercase digit set followed by its lowercase copy, 72 characters in all. Half its
		/// length bounds the radix, and ParseRadix uses that half to fold case.
		/// </summary>
		private static string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";
	}
	internal class ToUpperFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An uppercase version of the attribute value.'/></mirorel:info>";
		}
		public override string Format(string value, string[] args) {
			// Delegates to StringUtil2.ToUpper.
			return StringUtil2.ToUpper(value);
		}
	}
	internal class ToUtcFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The date converted to UTC and formatted as specified.'/></mirorel:info>";
		}
		/// <summary>
		/// Parses the value like the date formatter, but formats through FormatInvariant with a
		/// true flag, which the description ties to UTC output. An empty output format again falls
		/// back to the input format.
		/// </summary>
		public override string Format(string value, string[] args) {
			try {
				string inputFormat = null;
				string outputFormat = null;
				if (args != null) {
					if (args.Length != 0) {
						outputFormat = args[0];
					}
					if (args.Length > 1) {
						inputFormat = args[1];
					}
					if (StringUtil2.IsNullOrEmpty(outputFormat)) {
						outputFormat = inputFormat;
					}
				}
				return StringUtil2.ParseDate(value, DateValue.Now(), inputFormat).FormatInvariant(outputFormat, true);
			} catch (Exception ex) {
				throw new ProviderException(StringUtil2.GetClassName(this), StringUtil2.GetMessage(ex));
			}
		}
	}
	internal class TrimFormatter2 : AttributeFormatterBase, TableLoader
	{
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Trims leading and trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
		}
		public override string Format(string value, string[] args) {
			// string.Trim removes characters for which char.IsWhiteSpace is true from both ends.
			return value.Trim();
		}
	}
	internal class TrimTrailingFormatter : AttributeFormatterBase, TableLoader
	{
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
		}
		public override string Format(string value, string[] args) {
			// Delegates trailing-whitespace removal to StringUtil2.TrimEnd.
			return StringUtil2.TrimEnd(value);
		}
	}
	internal class TrimLeadingFormatter : AttributeFormatterBase, TableLoader
	{
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetClassName(this) + "()]' desc='Trims leading white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
		}
		public override string Format(string value, string[] args) {
			// Delegates leading-whitespace removal to StringUtil2.TrimStart.
			return StringUtil2.TrimStart(value);
		}
	}
	internal class TruncateFormatter : AttributeFormatterBase , TableLoader
	{
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The number of characters in the resulting string.' required='true' /><output desc='The truncated string.'/></mirorel:info>";
		}
		/// <summary>
		/// Keeps the first count characters, so "abcdef" with 3 gives "abc". An unparsable count
		/// becomes 1, a negative count leaves the value unchanged, and a count at or above the
		/// length returns it whole.
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new ProviderException(StringUtil2.GetClassName(this), "You must set one parameter.");
			}
			int count = StringUtil2.ToInt(args[0], 1);
			if (count >= 0 && value.Length > count) {
				value = value.Substring(0, count);
			}
			return value;
		}
	}
	internal class TsvEscapeFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | tsvescape()]' desc='Converts the attribute value to a TSV-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A TSV-escaped version of the attribute value.'/></mirorel:info>";
		}
		public override string Format(string value, string[] args) {
			// Escaping rules come from StringUtil2.TsvEscape.
			return StringUtil2.TsvEscape(value);
		}
	}
	internal class UrlDecodeFormatter : AttributeFormatterBase, TableLoader {
		public string GetInfoXml() {
			return "<mirorel:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of URL decoding.'/></mirorel:info>";
		}
		public override string Format(string value, string[] args) {
			// Decoding rules come from StringUtil2.UrlDecode.
			return StringUtil2.UrlDecode(value);
		}
	}
}
