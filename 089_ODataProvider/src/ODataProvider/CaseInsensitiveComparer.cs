/*
 * Orders strings without regard to case by calling string.Compare with ignoreCase set to true.
 */
using System.Collections.Generic;
namespace ODataProvider {
    internal class CaseInsensitiveComparer : System.Collections.Generic.IComparer<string> {
        public int Compare(string left, string right) {
            return string.Compare(left, right, true);
        }
        public CaseInsensitiveComparer() {}
    }
}
