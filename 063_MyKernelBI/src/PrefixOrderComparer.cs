/*
 * Orders names by the part before a separator, comparing those prefixes ordinally and ignoring
 * case after trimming dots. A null sorts before any name, and a name with no separator found sorts
 * after one where the separator is found.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Compare deux noms selon leur préfixe ; les noms sans séparateur passent en dernier.
/// </summary>
internal sealed class PrefixOrderComparer : IComparer<string>
{
    public int Compare(string parX, string parY)
    {
        // Two nulls count as equal.
        if (parX == null && parY == null)
            return 0;

        if (parX == null)
            return -1;

        if (parY == null)
            return 1;

        int lIndexX = parX.IndexOf("", StringComparison.OrdinalIgnoreCase);
        int lIndexY = parY.IndexOf("", StringComparison.OrdinalIgnoreCase);

        if (lIndexX == -1 && lIndexY == -1)
            return 0;

        if (lIndexX == -1)
            return 1;

        if (lIndexY == -1)
            return -1;

        string lPrefixeX = parX.Substring(0, lIndexX).Trim('.');
        string lPrefixeY = parY.Substring(0, lIndexY).Trim('.');

        // For example, the prefixes "abc" and "ABC" compare as equal.
        return string.Compare(lPrefixeX, lPrefixeY, StringComparison.OrdinalIgnoreCase);
    }
}
