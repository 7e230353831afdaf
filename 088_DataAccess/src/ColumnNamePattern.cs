using System.Text;

namespace DataAccess
{
	/// <summary>
	/// Class for rewriting character strings.
	/// Rules are written like the character classes of regular expressions, in [].
	/// A class that starts with ^ lists characters that are not allowed.
	/// {max} or {min,max} sets the length of the output.
	/// Characters that are not allowed are replaced with '_' when '_' is allowed, and dropped otherwise.
	/// </summary>
	internal sealed class ColumnNamePattern
	{
		/// <summary>
		/// Arrangement of rules
		/// </summary>
		private ItemList2<CharRange> allowRanges;
		
		/// <summary>
		/// Arrangement of inverse rules
		/// </summary>
		private ItemList2<CharRange> denyRanges;
		
		/// <summary>
		/// Minimum output length.
		/// </summary>
		private int minLength;
		
		/// <summary>
		/// Maximum output length.
		/// </summary>
		private int maxLength;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="rule">Conversion rule</param>
		public ColumnNamePattern(string rule) {
			minLength = -1;
			maxLength = -1;
			// The parser assumes a well-formed rule; a '[' at the very end of the string indexes
			// past the end.
			for (int i=0; i < rule.Length; i++) {
				char ch = rule[i];
				if ('[' == ch) {
					i ++;
					ch = rule[i];
					bool inverse = false;
					if (ch == '^') {
						inverse = true;
						i ++;
					}
					ColumnNamePattern.CharRange desc = null;
					bool isRange = false;
					// Pairs like a-z set first and then last on the same range; a '-' with no
					// preceding character is ignored.
					for (; i < rule.Length; i++) {
						ch = rule[i];
						if (ch == ']') {
							break;
						} else if (ch == '-') {
							isRange = true;
						} else {
							if (isRange) {
								if (desc != null) {
									desc.last = ch;
									desc = null;
								}
							} else {
								desc = CreateRange(inverse);
								desc.first = ch;
							}
							isRange = false;
						}
					}
				} else if (ch == '{') {
					// Example: "{3}" sets min and max to 3, "{,8}" sets only max to 8, and "{2,}"
					// sets only min to 2.
					int end = rule.IndexOf('}', i+1);
					if (end > i) {
						string[] values = StringUtil.CX(StringSlicer.T(rule, i+1, end), false, ',');
						if (values.Length == 1) {
							if (!StringUtil.IsNullOrEmpty(values[0])) {
								// Text that does not parse as a number leaves the bound at -1,
								// meaning no limit.
								this.minLength = StringUtil.Kh(values[0], -1);
								maxLength = minLength;
							}
						} else if (values.Length == 2) {
							if (!StringUtil.IsNullOrEmpty(values[0])) {
								this.minLength = StringUtil.Kh(values[0], -1);
							}
							if (!StringUtil.IsNullOrEmpty(values[1])) {
								maxLength = StringUtil.Kh(values[1], -1);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Rewrite the character string.
		/// </summary>
		/// <param name="input">Before conversion character string</param>
		/// <returns>Character string converted</returns>
		public string Sanitize(string input) {
			StringBuilder g = new StringBuilder();
			char empty = '\0';
			// '_' stands in for disallowed characters only when the rule itself allows '_';
			// otherwise they are dropped.
			if (IsAllowed('_')) {
				empty = '_';
			}
			for (int i=0, c=input.Length; i < c; i++) {
				char ch = input[i];
				if (IsAllowed(ch)) {
					// 出力OK。
					g.Append(ch);
				} else if (empty != 0) {
					// 出力OKではないので、存在すれば代替文字を出力する。
					g.Append(empty);
				}
				// 最大長チェック
				if (maxLength >= 0 && g.Length >= maxLength) {
					break;
				}
			}
			return g.ToString();
		}
		
		/// <summary>
		/// Verification processing for input characters.
		/// </summary>
		/// <param name="ch">Input character</param>
		/// <returns>True if it matches, false if not.</returns>
		private bool IsAllowed(char ch) {
			bool jud;
			// With no allow list every character passes by default, so a rule made only of
			// "[^...]" removes just the listed characters.
			if (allowRanges != null) {
				jud = false;
			} else {
				jud = true;
			}
			// Deny ranges are checked first, so a character in both lists is rejected.
			if (denyRanges != null) {
				// 文字種確認
				using (ItemEnumerator<CharRange> e = denyRanges.i()) {
					while (e.MoveNext()) {
						if (e.Current.Matches(ch)) {
							// 一致するものが存在したので不許可。
							return false;
						}
					}
				}
			}
			if (allowRanges != null) {
				// 文字種確認
				using (ItemEnumerator<CharRange> e = allowRanges.i()) {
					while (e.MoveNext()) {
						if (e.Current.Matches(ch)) {
							// 一致するものが存在したので許可。
							return true;
						}
					}
				}
			}
			return jud;
		}
		
		/// <summary>
		/// Creates and returns an instance of rule
		/// </summary>
		/// <param name="inverse">True for a rule of characters that are not allowed,
		/// false for a rule of allowed characters</param>
		/// <returns>An instance of the rule</returns>
		private ColumnNamePattern.CharRange CreateRange(bool inverse) {
			ColumnNamePattern.CharRange desc = new ColumnNamePattern.CharRange();
			if (inverse) {
				if (denyRanges == null) {
					denyRanges = new ItemList2<ColumnNamePattern.CharRange>();
				}
				denyRanges.Add(desc);
			} else {
				if (allowRanges == null) {
					allowRanges = new ItemList2<ColumnNamePattern.CharRange>();
				}
				allowRanges.Add(desc);
			}
			return desc;
		}

		/// <summary>
		/// Provides an instance of each rule.
		/// </summary>
		internal sealed class CharRange
		{
			/// <summary>
			/// The single character, or the start character of the range.
			/// </summary>
			public char first;
			
			/// <summary>
			/// End character.
			/// '\0' if not specified.
			/// </summary>
			public char last;
			
			/// <summary>
			/// Constructor
			/// </summary>
			public CharRange()
			{
				first = '\0';
				last = '\0';
			}
			
			/// <summary>
			/// True if it matches.false if not match.
			/// </summary>
			/// <param name="ch">Criteria characters</param>
			/// <returns>True if it matches.false if not match.</returns>
			public bool Matches(char ch) {
				// A last of '\0' marks a single character, so a range cannot end at '\0'.
				if (last == 0) {
					return ch == first;
				} else {
					return ch >= first && ch <= last;
				}
			}
		}
	}
}
