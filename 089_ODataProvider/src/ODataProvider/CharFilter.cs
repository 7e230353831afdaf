/*
 * Parses a pattern such as "[a-z0-9_]{1,20}" into include and exclude character ranges plus min
 * and max lengths, then copies input strings through it. Bracket groups that start with '^' feed
 * the exclude list, all other bracket groups feed the include list, and a brace group sets the
 * limits. Filter asks IsAllowed about each character, and IsAllowed checks the exclude ranges
 * before the include ranges. A rejected character becomes '_' when '_' itself passes IsAllowed;
 * otherwise it is dropped, and copying stops early when max is set.
 */
using System;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// Filters the characters of a string by a bracket pattern with an optional length limit.
    /// </summary>
    internal sealed class CharFilter {
        /// <summary>
        /// Length limits from the brace group, where -1 means unset. Filter reads only max.
        /// </summary>
        private int min = -1;
        private int max = -1;
        /// <summary>
        /// Both lists stay null until AddRange first creates them. IsAllowed treats a null include
        /// list as allowing every character that no exclude range matches.
        /// </summary>
        private ItemList2<CharFilter.CharRange> include;
        private ItemList2<CharFilter.CharRange> exclude;

        /// <inheritdoc />
        public CharFilter(string condition) {
            this.min = -1;
            this.max = -1;

            // Makes a condition list.
            for (int i = 0; i < condition.Length; i++) {

                // The outer scan acts only on '[' and '{'. Every other character outside a group
                // is skipped, including the digits that follow '{'.
                char c = condition[i];
                if ('[' == c) {
                    // Moves past '[' to the first pattern character. A leading '^' turns the whole
                    // group into exclusions, so "[^0-9]" rejects digits.
                    i++;
                    c = condition[i];
                    bool isExclude = false;
                    if (c == '^') {
                        isExclude = true;
                        i++;
                    }
                    CharFilter.CharRange condList = null;
                    // '-' sets range, so the next character closes the open range instead of
                    // starting a new one. Trace "[a-z_]": 'a' opens a range, '-' sets range, 'z'
                    // sets the end and clears condList, and '_' opens a single-character range.
                    bool range = false;
                    for (; i < condition.Length; i++) {
                        c = condition[i];
                        if (c == ']') {
                            // The inner loop stops at ']', and the outer loop's i++ resumes after
                            // it.
                            break;
                        }
                        else if (c == '-') {
                            range = true;
                        }
                        else {
                            if (range) {
                                // With no open range, as in "[-a]", the character after '-' is
                                // dropped and nothing is added.
                                if (condList != null) {
                                    condList.end = c;
                                    condList = null;
                                }
                            }
                            else {
                                condList = this.AddRange(isExclude);
                                condList.start = c;
                            }
                            range = false;
                        }
                    }
                }
                else if (c == '{') {
                    // When no '}' follows the '{', no limit is set.
                    int j = condition.IndexOf('}', i + 1);
                    if (j > i) {
                        String[] m = StringUtil.TP(StringUtil2.d(condition, i + 1, j), false, ',');
                        // One value fixes the length, so "{8}" gives min = max = 8. Two values, as
                        // in "{2,5}", give min 2 and max 5, each set only when StringUtil.Nm
                        // reports false for its part.
                        if (m.Length == 1) {
                            if (!StringUtil.Nm(m[0])) {
                                this.min = StringUtil.Tk(m[0], -1);
                                this.max = this.min;
                            }
                        }
                        else if (m.Length == 2) {
                            if (!StringUtil.Nm(m[0])) {
                                this.min = StringUtil.Tk(m[0], -1);
                            }
                            if (!StringUtil.Nm(m[1])) {
                                this.max = StringUtil.Tk(m[1], -1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the characters applicability to hide non-applicable characters in the input string. 
        /// </summary>
        /// <param name="extId">the input string.</param>
        /// <returns>the filtered string.</returns>
        public string Filter(string extId) {
            // The result is built one character at a time from extId. With pattern "[a-z_]", the
            // input "A-bc" gives "__bc"; with "[a-z]", where '_' is not allowed, the same input
            // gives "bc".
            SqlStringBuilder builder = new SqlStringBuilder();
            char masker = '\0';
            // '_' is used as the mask only when the pattern itself allows it, so a pattern without
            // '_' deletes rejected characters instead of masking them.
            if (this.IsAllowed('_')) {
                masker = '_';
            }
            int size = extId.Length;
            for (int i = 0; i < size; i++) {
                char c = extId[i];
                if (this.IsAllowed(c)) {
                    builder.OGI(c);
                }
                else if (masker != 0) {
                    builder.OGI(masker);
                }
                // A max of -1 means no length limit, so the loop runs over the whole input.
                // The min value is never enforced here.
                if (this.max >= 0 && builder.W() >= this.max) {
                    break;
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Validates the character applicability.
        /// </summary>
        /// <param name="c">the input character.</param>
        /// <returns>applicable.</returns>
        private bool IsAllowed(char c) {
            // With no include list, any character that no exclude range matches is allowed. Once
            // an include list exists, a character must match one of its ranges.
            bool last = this.include == null;
            if (this.exclude != null) {
                // Exclusions win, so 'a' under "[a-z][^a]" is rejected even though the include
                // range also matches it.
                ItemEnumerator<CharFilter.CharRange> l = this.exclude.A();
                try {
                    while (l.MoveNext()) {
                        if (l.Current.Matches(c)) {
                            return false;
                        }
                    }
                }
                finally {
                    if (l != null) {
                        ((System.IDisposable)l).Dispose();
                    }
                }
            }
            if (this.include != null) {
                ItemEnumerator<CharFilter.CharRange> l = this.include.A();
                try {
                    while (l.MoveNext()) {
                        if (l.Current.Matches(c)) {
                            return true;
                        }
                    }
                }
                finally {
                    if (l != null) {
                        ((System.IDisposable)l).Dispose();
                    }
                }
            }
            return last;
        }

        /// <summary>
        /// Creates a character range and adds it to the exclude or include list.
        /// </summary>
        /// <param name="isExclude">adds to the exclude list.</param>
        /// <returns>the instance.</returns>
        private CharFilter.CharRange AddRange(bool isExclude) {
            // A new range starts empty. The constructor sets its start and, after a '-', its end.
            CharFilter.CharRange c = new CharFilter.CharRange();
            if (isExclude) {
                if (this.exclude == null) {
                    this.exclude = new ItemList2<CharFilter.CharRange>();
                }
                this.exclude.Add(c);
            }
            else {
                if (this.include == null) {
                    this.include = new ItemList2<CharFilter.CharRange>();
                }
                this.include.Add(c);
            }
            return c;
        }

        /// <summary>
        /// The character restriction.
        /// </summary>
        internal sealed class CharRange {
            /// <summary>
            /// The character from.
            /// </summary>
            public char start;
            /// <summary>
            /// The character to.
            /// </summary>
            public char end;

            /// <inheritdoc />
            public CharRange() {
                this.start = '\0';
                this.end = '\0';
            }

            /// <summary>
            /// Determines the applicability.
            /// </summary>
            /// <param name="c">the character of input.</param>
            /// <returns>applicable.</returns>
            public bool Matches(char c) {
                // An end of '\0' marks a single character; otherwise the range is inclusive.
                // '0'-'9' matches '5', and a reversed range such as 'z'-'a' matches nothing.
                if (this.end == '\0') {
                    return c == this.start;
                }
                else {
                    return c >= this.start && c <= this.end;
                }
            }
        }
    }
}
