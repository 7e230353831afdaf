/*
 * Collects keys to mask and applies them to a string in RedactWith. Every preset key runs first,
 * then any per-call keys, each through a regex rule built for the detected content kind. The
 * key/value rules added with AddRule run last. A rule for a kind and key pair is built once and
 * kept in _filterMap under RedactionRule.CacheKey. The content kind comes from the pattern text:
 * key_value, then json or javascript, then xml, otherwise TEXT.
 */
using System;
using System.Net;

namespace OAuthClient
{
	internal class Redactor
	{
		public void AddKey(string s) {
			// skip duplicated entries
			if (_filters.Contains(s))
				return;

			this._filters.Add(s);
		}
		public void AddKeys(ItemList<string> keys) {
			for (int i = 0; i < keys.yC(); i++) {
				AddKey(keys.bf(i));
			}
		}

		/*
		 *  key-value filters are handled separatedly
		 */
		public void AddRule(string key, string value) {
			this._filters2.Add(new RedactionRule(key, value));
		}
		 
		// return the cached filter for the content type and key
		private RedactionRule GetRule(RedactionContentKind ePattern, string s) {
			// A rule is cached per kind and key, so one key used for both JSON and XML builds two
			// rules.
			string key = RedactionRule.CacheKey(ePattern, s);
			if (!this._filterMap.ContainsKey(key)) {
				RedactionRule reg = new RedactionRule(ePattern, s);
				this._filterMap.S(key, reg);
				return reg;
			}
			else {
				return this._filterMap.N(key);
			}
		}
		
		public static string[] SensitiveParams = new[] {
			"access_token",
			"refresh_token"
	    };

		public static string[] SensitiveHeaders = new [] {
			"oauth_token", "Authorization"
		};
		 
		public string Redact(string s, string pattern) {
			return RedactWith(s, pattern, null);
		}

		/*
		 * s - string, will be processed
		 * pattern - content type, can be null
		 */
		public string RedactWith(string s, string pattern, string[] pm) {
			pattern = StringUtil2.nx(pattern);
			
			RedactionContentKind ePattern = RedactionContentKind.TEXT;
			if (!StringUtil2.Tk(pattern)) {
				// The key_value check runs first, and json is tested before xml. A pattern
				// containing both json and xml is therefore treated as JSON.
				if (StringHelper.i(pattern, "key_value")) {
					// application/x-www-form-urlencoded or query string
					ePattern = RedactionContentKind.KEY_VALUE;
				}
				else if (pattern.Contains("json") || pattern.Contains("javascript")) {
					ePattern = RedactionContentKind.JSON;
				}
				else if (pattern.Contains("xml")) {
					ePattern = RedactionContentKind.XML;
				}
			}

			// handle preset filters
			for (int i = 0; i < this._filters.yC(); i++) {
				// Each rule's output feeds the next one, so keys apply in the order AddKey
				// received them.
				var @string = this._filters.bf(i);
				s = this.GetRule(ePattern, @string).Apply(s);
			}		
			
			// Per-call keys go through the same cache, so their rules stay in _filterMap after the
			// call.
			if (pm != null) {
				for (int i = 0; i < pm.Length; i++) {
					string @string = pm[i];
					s = GetRule(ePattern, @string).Apply(s);
				}
			}

			// handle key-vale filters
			for (int i = 0; i < this._filters2.yC(); i++) {
				s = this._filters2.bf(i).Apply(s);
			}

			return s;
		}

		private VariableDictionary<string, RedactionRule> _filterMap = new VariableDictionary<string, RedactionRule>();
		/// <summary>
		/// Regex keys in insertion order; AddKey keeps duplicates out.
		/// </summary>
		private ItemList<string> _filters = new ItemList<string>();
		/// <summary>
		/// Plain-text rules from AddRule; duplicates are allowed and all of them are applied.
		/// </summary>
		private ItemList<RedactionRule> _filters2 = new ItemList<RedactionRule>();
	}
}
