// FilterRule as ResponseMatcher also uses it (090's FilterCondition is its twin): a retry rule read from
// the errorretrypath/errorretryvalue settings, holding the path (P/A), the value expected there (m/E),
// the match mode EQUALS or CONTAINS (Q/H), the maximum retries (y) and the wait time (A(int)), -1 when
// unset; i copies a rule's settings into the error raised when the rule matches.
namespace ODataProvider {
    internal partial class FilterRule {
        private string path = "";
        private string expected = "";
        private string matchMode = "EQUALS";
        private int maxRetries = -1;
        private int waitTime = -1;

        public FilterRule(string message) : base("", message) { }

        public void P(string value) { path = value; }
        public string A() { return path; }
        public void m(string value) { expected = value; }
        public string E() { return expected; }
        public void Q(string value) { matchMode = value; }
        public string H() { return matchMode; }
        public void y(int value) { maxRetries = value; }
        public void A(int value) { waitTime = value; }

        public void i(FilterRule other) {
            path = other.path;
            expected = other.expected;
            matchMode = other.matchMode;
            maxRetries = other.maxRetries;
            waitTime = other.waitTime;
        }
    }

    public static partial class StringUtil {
        /// <summary>Whether a path holds a LIKE wildcard (% or _), so that it is matched as a pattern.</summary>
        public static bool CO(string pattern) { return pattern != null && pattern.IndexOfAny(new[] { '%', '_' }) >= 0; }
    }
}
