/*
 * Formatters that each take an attribute value plus string arguments and return a new string: HTML
 * colorizing and keyword highlighting, keyed HMAC digests, HTML, JavaScript and JSON escaping,
 * string insertion and search, joining of values, and a family of predicates that return a
 * caller-chosen string for true or false. Each formatter pairs a Format method with an Info method
 * that returns a descriptor naming its arguments and output. The four HMAC formatters differ only
 * in the algorithm they pass to the shared ComputeHmac in HmacFormatterBase. The colorizer is the
 * only type here that builds state, creating its regexes and color table once in its constructor
 * and reusing them on every call. Several empty subclasses expose a parent's behaviour under
 * another type name.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Text;
using System.Security;
using MelmeTro;

namespace OAuthClient {
	 /// <summary>
	 /// Rewrites every tag-shaped run of the value as colored HTML spans. Format runs tagRegex over
	 /// the whole value, ColorizeTag rebuilds each match, and ColorizeTag runs argValueRegex over
	 /// the argument part of that match, so text between tags is copied through unchanged.
	 /// </summary>
	 class MirorelScriptColorizer : NonNullFormatterBase, MIRORELFormatter {
		/// <summary>
		/// Splits one tag into four named groups: starttag is "&lt;" followed by optional slashes
		/// and question marks, element runs up to whitespace, "?" or "&gt;", args is matched
		/// lazily, and endtag is optional slashes, question marks and dashes followed by "&gt;".
		/// </summary>
		Regex tagRegex;
		/// <summary>
		/// Finds quoted attribute values inside the args group so that ColorizeArgValue can give
		/// the equals sign and the value their own colors.
		/// </summary>
		Regex argValueRegex;
		/// <summary>
		/// Maps part names to CSS color strings. The keys read in ColorizeTag and ColorizeArgValue
		/// must match the names added in the constructor, because a NameValueCollection returns
		/// null for a missing key and the span would then carry an empty color.
		/// </summary>
		NameValueCollection colors;
		 /// <summary>
		 /// Builds the descriptor with the formatter's own name, from StringUtil2.GetName, inserted
		 /// into the title.
		 /// </summary>
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "()]' desc='Colorizes MIRORELScript for easier viewing.'><ns prefix=HTML             name=" + "http://www.formatters.example/formatters/html /><output desc='The colorized HTML string.' /></mirorel:info>";
		}
		 /// <summary>
		 /// The args array is not read. The result comes entirely from the tag replacement.
		 /// </summary>
		 public override string Format(string value, string[] args) {
			string result = value;
			result = tagRegex.Replace(result, ColorizeTag);
			return result;
		}
		 public MirorelScriptColorizer() {
			this.colors = new NameValueCollection();
			this.colors.Add("tag", "#0000FF");
			this.colors.Add("element", "#0000FF");
			this.colors.Add("args", "#0000A0");
			this.colors.Add("arg value", "#FF0080");
			this.colors.Add("comment", "#008000");
			this.colors.Add("equals", "#000000");
			// Trace of "<a href='x'>": starttag "<", element "a", args " href='x'", endtag ">".
			// For "<?xml v='1'?>", starttag is "<?" and endtag is "?>" because the lazy args group
			// stops at the first point where endtag can match. Singleline lets a tag span several
			// lines.
			this.tagRegex = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
			// Matches an equals sign, optional whitespace and a quoted value up to the next quote
			// character. Matching is lazy, so each attribute in " a='1' b='2'" is matched
			// separately rather than as one run.
			this.argValueRegex = new Regex("=\\s*[\"|\'].*?[\"|\']", RegexOptions.Compiled | RegexOptions.Singleline);
		}
		/// <summary>
		/// Builds the HTML for one tag match and is called once per match by Regex.Replace. It
		/// returns the full replacement, so whatever it leaves out disappears from the output.
		/// </summary>
		private string ColorizeTag(Match match) {
			string html = "";
			string startTag = match.Groups["starttag"].Value;
			string element = match.Groups["element"].Value;
			string arguments = match.Groups["args"].Value;
			string endTag = match.Groups["endtag"].Value;
			// Takes the comment path only when element is exactly "!--". With "<!-- hi -->",
			// element stops at the space, args is " hi " and endtag is "-->". With "<!--hi-->",
			// element greedily becomes "!--hi--" and the tag goes through the normal branch.
			if (element == "!--" && endTag == "-->") {
				html = html + "<span style='color:" + this.colors["comment"] + "'>&lt;--" + arguments + "--&gt; </span>";
			} else {
				// The bracket characters in starttag and endtag are escaped so that they display
				// as text. The element name and the arguments are inserted without that escaping.
				html = html + "<span style='color:" + this.colors["tag"] + "'>" + startTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
				html = html + "<span style='color:" + this.colors["element"] + "'>" + element + "</span>";
				// Tags without arguments, such as "<br>", get no args span at all instead of an
				// empty one.
				if (arguments != "") {
					// Runs the nested replacement so that each quoted value inside the args span
					// gets its own inner spans.
					html = html + "<span style='color:" + this.colors["args"] + "'>" + this.argValueRegex.Replace(arguments, ColorizeArgValue) + "</span>";
				}
				html = html + "<span style='color:" + this.colors["tag"] + "'>" + endTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
			}
			return html;
		}
		private string ColorizeArgValue(Match match) {
			// Substring(1) drops the leading "=" because the equals sign is emitted in its own
			// span. For the match "= 'x'", the output is an equals span followed by a value span
			// holding " 'x'".
			return "<span style='color:" + this.colors["equals"] + "'>=</span><span style='color:" + this.colors["arg value"] + "'>" + match.Value.Substring(1) + "</span>";
		}
	}
	 /// <summary>
	 /// Wraps whole-word, case-insensitive occurrences of one keyword in a background-colored span.
	 /// The keyword is the required first argument.
	 /// </summary>
	 class KeywordHighlighter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'><ns prefix=HTML             name=" + "http://www.formatters.example/formatters/html /><input name='keyword' desc='The keyword to highlight.' required='true'/><output desc='The highlighted HTML string.' /></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			// A missing keyword is an error, while an empty keyword leaves the value untouched, so
			// an unset template variable does not fail the render.
			if (args.Length < 1) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must set one parameter.");
			}
			if (StringUtil2.IsNullOrEmpty(args[0])) {
				return value;
			}
			// The replacement text is the keyword as given, not the matched text. With the value
			// "Hello hello" and the keyword "HELLO", both occurrences come out as "HELLO" inside
			// spans.
			string replacement = "<span style='background-color:#FFFF00'>" + args[0] + "</span>";
			// EscapeRegex makes characters such as "." or "+" in the keyword match literally. The
			// \b anchors mean that "cat" matches in "the cat" but not in "concat".
			string pattern = "\\b" + StringUtil2.EscapeRegex(args[0]) + "\\b";
			return Regex.Replace(value, pattern, replacement, RegexOptions.IgnoreCase);
		}
		 public KeywordHighlighter() {
		
		}
	}
	 partial class HmacFormatterBase : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | algorithm([key], [toBase64])]' desc='Encrypt a string with the passed-in key and the selected algorithm.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' /><output desc='The encrypted result.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			return value;
		}
		/// <summary>
		/// Argument layout: args[0] is the key, args[1] chooses Base64 output (true by default) and
		/// args[2] says whether the key is Base64 text (false by default). The optional flags are
		/// read before the key count is checked, and a missing key throws outside the try block, so
		/// that error is not wrapped.
		/// </summary>
		public string ComputeHmac(string value, string[] args, HmacAlgorithm algorithm) {
			bool toBase64 = true;
			bool isBase64Encoded = false;
			if (args.Length > 2) {
				isBase64Encoded = StringUtil2.ToBool(args[2], true);
			}
			if (args.Length > 1) {
				toBase64 = StringUtil2.ToBool(args[1], true);
			}
			if (args.Length < 1) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must provide a secret key as the first parameter.");
			}
			// An empty or null value is returned as-is before any key decoding, so an empty input
			// yields no digest even when the key is malformed.
			if (StringUtil2.IsNullOrEmpty(value)) {
				return value;
			}
			try {
				byte[] key;
					// The key is either Base64-decoded or taken as its UTF-8 bytes, while the
					// value is always hashed as UTF-8. The same characters used as a key therefore
					// give different digests depending on args[2].
					if (isBase64Encoded) {
						key = StringUtil2.FromBase64(args[0]);
					} else {
						key = Encoding.UTF8.GetBytes(args[0]);
					}
					byte[] input = Encoding.UTF8.GetBytes(value);
					byte[] hash = null;
					// The HMAC outputs are 16 bytes for MD5, 20 for SHA-1, 32 for SHA-256 and 64
					// for SHA-512. A 32-byte SHA-256 digest becomes 44 Base64 characters.
					switch (algorithm) {
						case HmacAlgorithm.MD5:
							hash = new HMACMD5(key).ComputeHash(input);
							break;
						case HmacAlgorithm.SHA256:
							hash = new HMACSHA256(key).ComputeHash(input);
							break;
						case HmacAlgorithm.SHA512:
							hash = new HMACSHA512(key).ComputeHash(input);
							break;
						case HmacAlgorithm.SHA_1:
							hash = new HMACSHA1(key).ComputeHash(input);
							break;
						default:
							// This throw is inside the try block, so the catch below wraps it in a
							// second MIRORELException.
							throw new MIRORELException(StringUtil2.GetName(this), "An algorithm must be provided to compute the hmac.");
					}
					// A false toBase64 switches the output to a hex rendering built by ToHex and
					// then FormatHex.
					if (!toBase64) {
						return StringUtil2.FormatHex(StringUtil2.ToHex(hash, true));
					}
					return StringUtil2.ToBase64(hash);
			} catch (Exception ex) {
				// Every failure, including key decoding and the unknown-algorithm case, surfaces
				// as an MIRORELException carrying the full exception text.
				throw new MIRORELException(StringUtil2.GetName(this), ex.ToString(), ex.InnerException);
			}
		}
	}
	 /// <summary>
	 /// Fixes the algorithm to MD5. Apart from that, it is identical to the other HMAC subclasses,
	 /// which each declare their own Info text.
	 /// </summary>
	 class HmacMd5Formatter : HmacFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | hmacmd5([key], [toBase64])]' desc='Encrypt a string with the passed-in key and HmacMD5 algorithm.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' /><output desc='The encrypted result.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			return this.ComputeHmac(value, args, HmacAlgorithm.MD5);
		}
	}
	 /// <summary>
	 /// Fixes the algorithm to SHA-1 and passes the caller's value and args straight through to
	 /// ComputeHmac.
	 /// </summary>
	 class HmacSha1Formatter : HmacFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | hmacsha1([key], [toBase64])]' desc='Encrypt a string with the passed-in key and HmacSHA1 algorithm.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' /><output desc='The encrypted result.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			return this.ComputeHmac(value, args, HmacAlgorithm.SHA_1);
		}
	}
	 /// <summary>
	 /// Fixes the algorithm to SHA-256. Its Info title lists the isBase64Encoded argument, which
	 /// ComputeHmac honours for every algorithm.
	 /// </summary>
	 class HmacSha256Formatter : HmacFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | hmacsha256([key], [toBase64, isBase64Encoded])]' desc='Encrypt a string with the passed-in key and HmacSHA256 algorithm.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' /><output desc='The encrypted result.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			return this.ComputeHmac(value, args, HmacAlgorithm.SHA256);
		}
	}
	 /// <summary>
	 /// Fixes the algorithm to SHA-512 and passes the caller's value and args straight through to
	 /// ComputeHmac.
	 /// </summary>
	 class HmacSha512Formatter : HmacFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | hmacsha512([key], [toBase64])]' desc='Encrypt a string with the passed-in key and HmacSHA512 algorithm.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' /><output desc='The encrypted result.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			return this.ComputeHmac(value, args, HmacAlgorithm.SHA512);
		}
	}
	 /// <summary>
	 /// Decodes HTML entities in the value through StringUtil2.HtmlDecode.
	 /// </summary>
	 class HtmlDecodeFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'><ns prefix=HTML             name=" + "http://www.formatters.example/formatters/html /><output desc='The result of HTML decoding.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			// A null or empty value yields "" rather than null, so callers can concatenate the
			// result directly.
			if (StringUtil2.IsNullOrEmpty(value)) {
				return "";
			}
			return StringUtil2.HtmlDecode(value);
		}
	}
	 class HtmlEncodeFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'><ns prefix=HTML             name=" + "http://www.formatters.example/formatters/html /><input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/><output desc='The result of HTML encoding.'/></mirorel:info>";
		}
		 /// <summary>
		 /// Encodes the value for HTML. The first argument, compared case-insensitively with
		 /// "true", controls whether spaces are encoded too.
		 /// </summary>
		 public override string Format(string value, string[] args) {
			if (StringUtil2.IsNullOrEmpty(value)) {
				return "";
			}
			// Any first argument other than "true" in some casing, such as "yes" or "1", leaves
			// spaces unencoded, the same as passing no argument.
			if (args != null && args.Length != 0) {
				return StringUtil2.HtmlEncode(value, args[0].ToLower().Equals("true"));
			}
			return StringUtil2.HtmlEncode(value, false);
		}
	}
	 /// <summary>
	 /// Empty subclass that exposes EqualsFormatter's behaviour under this type name.
	 /// </summary>
	 class DefaultFormatter : EqualsFormatter {
	}
	 /// <summary>
	 /// Glob-matches the attribute value against the pattern in args[0]. It returns args[1] on a
	 /// match and args[2] otherwise, with "true" and "false" as the defaults.
	 /// </summary>
	 class IfMatchFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='value'      desc='The value that will be compared with the attribute value.' required='true' /><input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  /><input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' /><output desc='The result of the match.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = "true";
			string ifFalse = "false";
			if (args.Length < 1) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must set at least one parameter.");
			}
			if (args.Length > 1) {
				ifTrue = args[1];
			}
			if (args.Length > 2) {
				ifFalse = args[2];
			}
			// The attribute value is the text and args[0] is the pattern, so the arguments are not
			// interchangeable.
			if (!GlobMatcher.IsMatch(value, args[0])) {
				return ifFalse;
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Interprets the attribute value as a boolean and returns args[0] or args[1], which default
	 /// to "true" and "false". It derives from SingleValueFormatterBase rather than
	 /// NonNullFormatterBase.
	 /// </summary>
	 class IfBooleanFormatter : SingleValueFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "([iftrue][, iffalse])]' desc='Checks the attribute value and returns true (or iftrue) if true and false (or iffalse) if false.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='iftrue' desc='The optional value returned if the attribute value is true.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value is false.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = "true";
			string ifFalse = "false";
			if (args.Length != 0) {
				ifTrue = args[0];
			}
			if (args.Length > 1) {
				ifFalse = args[1];
			}
			// Any exception raised while converting the value is mapped to the false branch, so a
			// value that cannot be read as a boolean renders as ifFalse instead of failing.
			try {
				return StringUtil2.ToBool(value, false) ? ifTrue : ifFalse;
			} catch (Exception) {
				return ifFalse;
			}
		}
	}
	 /// <summary>
	 /// Joins every value of a multi-valued attribute and, unlike most formatters here, receives
	 /// the whole string array. The separator is args[0] and defaults to one space.
	 /// </summary>
	 class ImplodeFormatter : MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='separator' desc='The optional separator.' default=' ' /><output desc='All the values of the attribute concatenated using the separator.'/>.'</mirorel:info>";
		}
		 public string Format(string[] values, string[] args) {
			string separator = " ";
			// A null array means the attribute does not exist and is an error. An empty array is
			// allowed and yields "".
			if (values == null) {
				throw new MIRORELException(StringUtil2.GetName(this), "The attribute must exist for it to be exploded.");
			}
			if (args != null && args.Length != 0) {
				separator = args[0];
			}
			TextBuilder2 builder = new TextBuilder2();
			// The separator goes only between items, so ["a","b","c"] with "," gives "a,b,c" and a
			// single item gives the item alone.
			for (int i = 0; i < values.Length; i++) {
				if (i != 0) {
					builder.Append(separator);
				}
				builder.Append(values[i]);
			}
			return builder.ToString();
		}
	}
	 /// <summary>
	 /// Inserts args[1] into the value at the index given by args[0], and requires both arguments.
	 /// </summary>
	 class InsertFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' /><input name='string' desc='The string to insert into the original value.' required='true' /><output desc='The updated string.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			if (args.Length < 2) {
				throw new MIRORELException(StringUtil2.GetName(this), "Not enough arguments.");
			}
			// The index is clamped into the range 0 to value.Length so that the substrings never
			// go out of range. For "abc", an index of 5 becomes 3 and appends the insertion, while
			// -2 becomes 0 and prepends it.
			int index = StringUtil2.ToInt(args[0], 0);
			index = Math.Max(index, 0);
			index = Math.Min(index, value.Length);
			string insertion = args[1];
			return StringHelper.Substring(value, 0, index) + insertion + StringHelper.Substring(value, index);
		}
	}
	 /// <summary>
	 /// Returns args[0] when every character is a letter and args[1] otherwise, with "true" and
	 /// "false" as the defaults. An empty value counts as not alphabetic.
	 /// </summary>
	 class IfAlphaFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' /><input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' /><output desc='The string true/false or ifalpha/ifnotalpha as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = args != null && args.Length != 0 ? args[0] : "true";
			string ifFalse = args != null && args.Length > 1 ? args[1] : "false";
			if (StringUtil2.IsNullOrEmpty(value)) {
				return ifFalse;
			}
			for (int i = 0; i < value.Length; i++) {
				// Char.IsLetter accepts letters from any script, so "été" passes, while any digit,
				// space or punctuation mark, as in "abc1", fails at once.
				if (!Char.IsLetter(value[i])) {
					return ifFalse;
				}
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Empty subclass that exposes IfAlphaFormatter's behaviour under this type name.
	 /// </summary>
	 class AlphaOnlyFormatter : IfAlphaFormatter {
	}
	 /// <summary>
	 /// Same shape as IfAlphaFormatter, but the per-character test is Char.IsLetterOrDigit, so
	 /// "abc123" passes while "abc 123" and "a-b" fail.
	 /// </summary>
	 class IfAlphanumFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' /><input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' /><output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = args != null && args.Length != 0 ? args[0] : "true";
			string ifFalse = args != null && args.Length > 1 ? args[1] : "false";
			if (StringUtil2.IsNullOrEmpty(value)) {
				return ifFalse;
			}
			for (int i = 0; i < value.Length; i++) {
				if (!Char.IsLetterOrDigit(value[i])) {
					return ifFalse;
				}
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Empty subclass that exposes IfAlphanumFormatter's behaviour under this type name.
	 /// </summary>
	 class AlphanumOnlyFormatter : IfAlphanumFormatter {
	}
	 /// <summary>
	 /// Numeric range test, inclusive at both ends. args[0] and args[1] are the bounds, and args[2]
	 /// and args[3] are the returned strings.
	 /// </summary>
	 class IsBetweenFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'><ns prefix=Math             name=" + "http://www.formatters.example/formatters/math /><input name='lowvalue' desc='The lower bound of the range to check.' required='true' /><input name='highvalue' desc='The higher bound of the range to check.' required='true' /><input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  /><input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' /><output desc='The string true/false or ifbetween/ifnotbetween as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			if (args.Length < 2) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must set two parameters.");
			}
			string ifTrue = args != null && args.Length > 2 ? args[2] : "true";
			string ifFalse = args != null && args.Length > 3 ? args[3] : "false";
			BigNumber number = FormatHelper.ParseDecimal(value, BigNumber.Zero);
			BigNumber low = FormatHelper.ParseDecimal(args[0], BigNumber.Zero);
			BigNumber high = FormatHelper.ParseDecimal(args[1], BigNumber.Zero);
			// With bounds 1 and 10, both 1 and 10 give ifTrue and 11 gives ifFalse. If the low
			// bound exceeds the high bound, for example 10 and 1, no number passes both tests, so
			// the result is always ifFalse.
			if (number.CompareTo(low) < 0 || number.CompareTo(high) > 0) {
				return ifFalse;
			}
			return ifTrue;
		}
	}
	 class IsChildPathFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' /><input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  /><input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' /><output desc='The string true/false or ifchild/ifnotchild as described.'/></mirorel:info>";
		}
		 /// <summary>
		 /// Tests whether the path in args[0] lies under the attribute value's path, using a string
		 /// prefix test on the normalised forms. A path equal to the parent also counts as a child.
		 /// </summary>
		 public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must set one parameter.");
			}
			// args[0] is the candidate child, and the attribute value is the parent path. Both are
			// normalised before comparison.
			PathSeparatorHolder path = new PathSeparatorHolder(args[0]);
			PathSeparatorHolder parent = new PathSeparatorHolder(value);
			bool isChild = false;
			try {
				// Any exception from normalisation or the comparison is turned into ifFalse rather
				// than propagated.
				isChild = path.GetNormalizedPath().StartsWith(parent.GetNormalizedPath());
			} catch (Exception) {
				isChild = false;
			}
			string ifTrue = args != null && args.Length > 1 ? args[1] : "true";
			string ifFalse = args != null && args.Length > 2 ? args[2] : "false";
			if (!isChild) {
				return ifFalse;
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Empty subclass that exposes IsDigitFormatter's behaviour under this type name.
	 /// </summary>
	 class NumericOnlyFormatter : IsDigitFormatter {
	}
	 /// <summary>
	 /// Compares the attribute value and args[0] as parsed numbers with CompareTo, not as strings,
	 /// so the result depends on the parsed values rather than on their text.
	 /// </summary>
	 class IsEqualFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'><ns prefix=Math             name=" + "http://www.formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  /><input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' /><output desc='The string true/false or ifequal/ifnotequal as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must set one parameter.");
			}
			string ifTrue = args != null && args.Length > 1 ? args[1] : "true";
			string ifFalse = args != null && args.Length > 2 ? args[2] : "false";
			BigNumber number = FormatHelper.ParseDecimal(value, BigNumber.Zero);
			BigNumber other = FormatHelper.ParseDecimal(args[0], BigNumber.Zero);
			if (number.CompareTo(other) != 0) {
				return ifFalse;
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Strict greater-than test on parsed numbers. A value equal to args[0] gives ifFalse.
	 /// </summary>
	 class IsGreaterFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'><ns prefix=Math             name=" + "http://www.formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  /><input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' /><output desc='The string true/false or ifgreater/ifnotgreater as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must set one parameter.");
			}
			string ifTrue = args != null && args.Length > 1 ? args[1] : "true";
			string ifFalse = args != null && args.Length > 2 ? args[2] : "false";
			BigNumber number = FormatHelper.ParseDecimal(value, BigNumber.Zero);
			BigNumber other = FormatHelper.ParseDecimal(args[0], BigNumber.Zero);
			if (number.CompareTo(other) <= 0) {
				return ifFalse;
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Parses the attribute value as an integer year and asks DateParser.IsLeapYear about it. An
	 /// empty value gives ifFalse without calling the parser.
	 /// </summary>
	 class IsLeapYearFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'><ns prefix='Date'           name=" + "http://www.formatters.example/formatters/date /><input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  /><input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' /><output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' /></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = args != null && args.Length != 0 ? args[0] : "true";
			string ifFalse = args != null && args.Length > 1 ? args[1] : "false";
			if (StringUtil2.IsNullOrEmpty(value)) {
				return ifFalse;
			}
			if (!DateParser.IsLeapYear(StringUtil2.ToInt(value, 1))) {
				return ifFalse;
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Strict less-than test on parsed numbers. Equality gives ifFalse. LessThanAliasFormatter
	 /// inherits this behaviour unchanged.
	 /// </summary>
	 class IsLessFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'><ns prefix=Math             name=" + "http://www.formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  /><input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' /><output desc='The string true/false or ifless/ifnotless as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must set one parameter.");
			}
			string ifTrue = args != null && args.Length > 1 ? args[1] : "true";
			string ifFalse = args != null && args.Length > 2 ? args[2] : "false";
			BigNumber number = FormatHelper.ParseDecimal(value, BigNumber.Zero);
			BigNumber other = FormatHelper.ParseDecimal(args[0], BigNumber.Zero);
			if (number.CompareTo(other) >= 0) {
				return ifFalse;
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Checks that every letter in the value is lowercase, and that at least one letter is
	 /// present, before returning args[0].
	 /// </summary>
	 class IsLowerFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' /><input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' /><output desc='The string true/false or iflower/ifnotlower as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = args != null && args.Length != 0 ? args[0] : "true";
			string ifFalse = args != null && args.Length > 1 ? args[1] : "false";
			if (StringUtil2.IsNullOrEmpty(value)) {
				return ifFalse;
			}
			bool hasLetter = false;
			for (int i = 0; i < value.Length; i++) {
				// Only letters must be lowercase, so digits, spaces and punctuation are skipped.
				// For example, "abc" and "abc1" pass and "1" fails.
				if (Char.IsLetter(value[i]) && !Char.IsLower(value[i])) {
					return ifFalse;
				}
				// Records whether any letter was seen, so a value such as "123" or "  " returns
				// ifFalse even though no letter failed the case test.
				hasLetter |= Char.IsLetter(value[i]);
			}
			return hasLetter ? ifTrue : ifFalse;
		}
	}
	 /// <summary>
	 /// Returns args[0] only when every character is a decimal digit. Signs and decimal points are
	 /// not digits, so "-1" and "1.5" return ifFalse.
	 /// </summary>
	 class IsDigitFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' /><input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' /><output desc='The string true/false or ifnum/ifnotnum as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = args != null && args.Length != 0 ? args[0] : "true";
			string ifFalse = args != null && args.Length > 1 ? args[1] : "false";
			if (StringUtil2.IsNullOrEmpty(value)) {
				return ifFalse;
			}
			for (int i = 0; i < value.Length; i++) {
				if (!Char.IsDigit(value[i])) {
					return ifFalse;
				}
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Returns args[0] only for a non-empty value made entirely of whitespace such as spaces, tabs
	 /// or newlines. An empty value counts as not whitespace.
	 /// </summary>
	 class IsSpaceFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = args != null && args.Length != 0 ? args[0] : "true";
			string ifFalse = args != null && args.Length > 1 ? args[1] : "false";
			if (StringUtil2.IsNullOrEmpty(value)) {
				return ifFalse;
			}
			for (int i = 0; i < value.Length; i++) {
				if (!Char.IsWhiteSpace(value[i])) {
					return ifFalse;
				}
			}
			return ifTrue;
		}
	}
	 /// <summary>
	 /// Mirror of IsLowerFormatter: non-letters are ignored, but at least one letter must be
	 /// present and every letter must be uppercase.
	 /// </summary>
	 class IsUpperFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' /><input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' /><output desc='The string true/false or ifupper/ifnotupper as described.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			string ifTrue = args != null && args.Length != 0 ? args[0] : "true";
			string ifFalse = args != null && args.Length > 1 ? args[1] : "false";
			if (StringUtil2.IsNullOrEmpty(value)) {
				return ifFalse;
			}
			bool hasLetter = false;
			for (int i = 0; i < value.Length; i++) {
				// Only letters must be uppercase, so "ABC" and "AB C" pass and " " fails.
				if (Char.IsLetter(value[i]) && !Char.IsUpper(value[i])) {
					return ifFalse;
				}
				// Without this flag, a value of digits only, such as "42", would pass because no
				// character fails the case test.
				hasLetter |= Char.IsLetter(value[i]);
			}
			return hasLetter ? ifTrue : ifFalse;
		}
	}
	 /// <summary>
	 /// Empty subclass that exposes ImplodeFormatter's array-joining behaviour under this type
	 /// name.
	 /// </summary>
	 class SeparatorJoinFormatter : ImplodeFormatter {
	}
	 /// <summary>
	 /// Escapes the value for use inside JavaScript source through StringUtil2.JsEscape.
	 /// </summary>
	 class JsEscapeFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | jsescape([padwithquotes])]' desc='Converts the value to a JavaScript-escaped, single-line string.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' /><output desc='A JavaScript-escaped value.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			bool padWithQuotes = false;
			// Quote padding is enabled only by a first argument equal to "true" in some casing.
			// Any other text, or no arguments, leaves it off.
			if (args != null && args.Length != 0 && "true".Equals(args[0].ToLower())) {
				padWithQuotes = true;
			}
			return StringUtil2.JsEscape(value, padWithQuotes);
		}
	}
	 class JsonEscapeFormatter : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></mirorel:info>";
		}
		 /// <summary>
		 /// Delegates entirely to StringUtil2.JsonEscape and ignores args.
		 /// </summary>
		 public override string Format(string value, string[] args) {
			return StringUtil2.JsonEscape(value);
		}
	}
	 /// <summary>
	 /// Empty subclass that exposes LeftJustifyFormatter's behaviour under this type name.
	 /// </summary>
	 class StubFormatter : LeftJustifyFormatter {
	}
	 /// <summary>
	 /// Empty subclass that exposes IsLessFormatter's behaviour under this type name.
	 /// </summary>
	 class LessThanAliasFormatter : IsLessFormatter {
	}
	 /// <summary>
	 /// Returns, as a string, the first index of args[0] in the value, starting the search at
	 /// args[1] (default 0). The result is "-1" when the substring is not found.
	 /// </summary>
	 class IndexOfFormatter2 : NonNullFormatterBase, MIRORELFormatter {
		 public string Info() {
			 return "<mirorel:info title='[rss:attr | " + StringUtil2.GetName(this) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=" + "http://www.formatters.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></mirorel:info>";
		}
		 public override string Format(string value, string[] args) {
			if (args.Length < 1) {
				throw new MIRORELException(StringUtil2.GetName(this), "You must set at least one parameter.");
			}
			int startIndex = args.Length > 1 ? StringUtil2.ToInt(args[1], 0) : 0;
			// The start index is clamped into the range 0 to Length-1. For "abcabc" with the
			// search "c" and start "4", the result is "5". For "abc" with "b" and start "10", the
			// start becomes 2 and the result is "-1". For an empty value, the clamp gives -1 and
			// then 0, so the search runs from 0.
			startIndex = Math.Min(startIndex, value.Length - 1);
			startIndex = Math.Max(startIndex, 0);
			return StringUtil2.IntToString(value.IndexOf(args[0], startIndex));
		}
	}
}
