/*
 * Masks sensitive values in text. It uses either a regular expression built for one content kind
 * or, for the key/value form, a plain substring search. The first constructor puts the key, after
 * StringUtil2.Uk, into a JSON, XML or text pattern and builds a replacement that writes ******.
 * The second constructor stores a start marker and an end marker for PLAIN_TEXT. Apply dispatches
 * on the kind, and CacheKey gives each kind and key pair its own string, which Redactor uses to
 * reuse built rules.
 */
namespace OAuthClient
{
	internal sealed class RedactionRule
	{
		public RedactionRule(RedactionContentKind eType, string key) {
			this._eType = eType;
			_reg = null;
			_rep = null;
			_key = null;
			_value = null;
			string regularExpression = null;
			string replacement = null;
			switch (eType) {
			case RedactionContentKind.JSON:
				// Matches "key" : "value" when a comma or closing brace follows. The lookahead
				// keeps that separator out of the match, so the JSON structure survives.
				regularExpression = "\"{1}%K%\"{1}\\s*:{1}\\s*\"{1}.+?\"{1}(?=\\s*[,}])";
				replacement = "\"%K%\": \"******\"";
				break;
			case RedactionContentKind.XML:
				// Namespace prefixes and attributes are captured in $1, $2 and $3, so the
				// replacement keeps the tags and masks only the element text.
				regularExpression = "<([^>:]+:)?%K%([^>]*)>[^<]+</([^:>]+:)?%K%\\s*>";
				replacement = "<$1%K%$2>******</$3%K%>";
				break;
			case RedactionContentKind.TEXT:
				// There are three alternatives: key="value" followed by , or &; key=value followed
				// by &; key: or key= up to the end of the line. The third one consumes the line
				// break, which is why the replacement writes \r\n back.
				regularExpression = "((%K%=(\"){1})(.+?)(\"){1}(?=[,&])|(%K%=(.+?)(?=[&]))|(%K%[:=](.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
				replacement = "%K%: ******\r\n";
				break;
			case RedactionContentKind.KEY_VALUE:
				regularExpression = "((%K%=(\"){1})(.+?)(\"){1}(?=[,&])|(%K%=(.+?)(?=[&]))|(%K%[:=](.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
				replacement = "%K%:******";
				break;
			}
			// The pattern gets the key after StringUtil2.Uk, while the replacement uses the key
			// unchanged.
			string value = regularExpression.Replace("%K%", StringUtil2.Uk(key));
			this._reg = value;
			this._rep = replacement.Replace("%K%", key);
		}

		public RedactionRule(string key, string value) {
			this._eType = RedactionContentKind.PLAIN_TEXT;
			this._reg = null;
			this._rep = null;
			this._key = key;
			this._value = value;
		}

		public string Apply(string input) {
			if (_eType == RedactionContentKind.PLAIN_TEXT) {
				int i = 0;
				int len = _key.Length;
				int valLen = _value.Length;
				// Masks the stretch between each occurrence of _key and the next _value after it,
				// and keeps both markers. Example: key "a=" and value "&" turn "a=secret&b" into
				// "a=******&b".
				while ((i = input.IndexOf(_key, i)) != -1) {
					int end = input.IndexOf(_value, i + len);
					if (end == -1)
						break;

					int valLen2 = end - (i + len) - "******".Length;

					input = StringHelper.S(input, 0, i + len) + "******" + StringHelper.S(input, end);
					
					i = end + valLen - valLen2;
				}

				return input;
			}
			else
				return System.Text.RegularExpressions.Regex.Replace(input, this._reg, this._rep, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}
		
		private readonly RedactionContentKind _eType;
		private string _reg;
		private readonly string _rep;
		private readonly string _key;
		private readonly string _value;

		/// <summary>
		/// The NUL separator keeps the kind prefix apart from the key. PLAIN_TEXT and any other
		/// kind give null.
		/// </summary>
		public static string CacheKey(RedactionContentKind eType, string s) {
			switch (eType)
			{
			case RedactionContentKind.JSON:
				return "json\0" + s;
			case RedactionContentKind.XML:
				return "xml\0" + s;
			case RedactionContentKind.TEXT:
				return "header\0" + s;
			case RedactionContentKind.KEY_VALUE:
				return "keyvalue\0" + s;
			default:
				return null;
			}
		}
	}
}
