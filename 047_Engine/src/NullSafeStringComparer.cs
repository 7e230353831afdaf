/*
 * Orders strings character by character, with null and empty treated as equal and sorting before
 * any non-empty string.
 */
using System.Collections.Generic;

internal sealed class NullSafeStringComparer : IComparer<string>
{
    public int Compare(string x, string y)
    {
        if (string.IsNullOrEmpty(x))
        {
            if (string.IsNullOrEmpty(y))
            {
                return 0;
            }

            return -1;
        }

        if (string.IsNullOrEmpty(y))
        {
            return 1;
        }

        // Characters are compared by their numeric value, not by culture.
        for (int i = 0; i < x.Length; i++)
        {
            // x is longer and matched all of y, so x sorts after y.
            if (i >= y.Length)
            {
                return 1;
            }

            int comparaison = x[i].CompareTo(y[i]);

            if (comparaison != 0)
            {
                return comparaison;
            }
        }

        // y is longer with x as its prefix, e.g. "ab" against "abc" gives -1.
        if (y.Length > x.Length)
        {
            return -1;
        }

        return 0;
    }
}
