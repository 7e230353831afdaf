/*
 * Compares two values through a comparer, checking hash codes first. This relies on equal values
 * having equal hashes, so a comparer that breaks that rule reports false.
 */
using System.Collections.Generic;

namespace GalroVik.FW.Helper
{
    public static class EqualityComparerHelper
    {
        #region Methods

        public static bool IsEquals<T>(this IEqualityComparer<T> comparer, T value1, T value2)
        {
            var hashCodeA = comparer.GetHashCode(value1);
            var hashCodeB = comparer.GetHashCode(value2);
            if (hashCodeA != hashCodeB)
            {
                return false;
            }

            return comparer.Equals(value1, value2);
        }
        #endregion Methods
    }
}
