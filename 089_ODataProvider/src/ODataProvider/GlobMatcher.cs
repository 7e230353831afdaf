// LIKE for the driver's value comparer and sys_ tables (ODataProvider.Formulas.cs's IsLike, the option rows' filter), like
// 088's ValueComparer.IsLike, its readable twin: StringUtil.Nd(pattern) turns the SQL pattern into a wildcard one
// (% any run, _ one character; 088's StringUtil.GetValueAsPattern), GlobMatcher.N matches it without case (as 088's
// WildcardMatcher.Matches: * any run, ? one character, <a-f> a set of characters or ranges, in either order).
namespace ODataProvider {
    public static partial class StringUtil {
        public static string Nd(string pattern) {
            return pattern == null ? null : pattern.Replace('%', '*').Replace('_', '?');
        }
    }

    internal static partial class GlobMatcher {
        public static bool N(string text, string pattern) {
            return Matches(text.ToLower(), pattern.ToLower());
        }

        private static bool Matches(string value, string filter) {
            int i = 0, j = 0;
            for (;;) {
                if (filter.Length == i) {
                    return value.Length == j;
                }
                if (value.Length == j && filter[i] != '*') {
                    return false;
                }
                if (filter[i] == '*') {
                    i++;
                    if (filter.Length == i) {
                        return true;
                    }
                    // Every split point is tried, the shortest first.
                    for (;;) {
                        if (Matches(value.Substring(j), filter.Substring(i))) {
                            return true;
                        }
                        if (value.Length == j) {
                            return false;
                        }
                        j++;
                    }
                }
                if (filter[i] == '?') {
                    i++;
                    j++;
                    continue;
                }
                if (filter[i] == '<') {
                    i++;
                    for (;;) {
                        if (filter.Length == i || filter[i] == '>') {
                            return false;
                        }
                        if (filter[i] == value[j]) {
                            break;
                        }
                        if (i + 1 < filter.Length && filter[i + 1] == '-') {
                            if (filter.Length <= i + 2) {
                                return false;
                            }
                            char end = filter[i + 2];
                            if ((filter[i] <= value[j] && end >= value[j]) || (filter[i] >= value[j] && end <= value[j])) {
                                break;
                            }
                            i += 2;
                        }
                        i++;
                    }
                    // After a hit the set is skipped to its '>'; an unclosed set stops on its last character.
                    while (filter[i] != '>') {
                        i++;
                        if (filter.Length == i) {
                            i--;
                            break;
                        }
                    }
                    i++;
                    j++;
                    continue;
                }
                if (filter[i] == value[j]) {
                    i++;
                    j++;
                    continue;
                }
                return false;
            }
        }
    }
}
