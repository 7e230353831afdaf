/*
 * Lazily yields every value of enum type T; a non-enum T throws only once enumeration starts.
 */
using System;
using System.Collections.Generic;

namespace GalroVik.FW.Helper
{
    public static class EnumHelper
    {
        #region Methods

        public static IEnumerable<T> GetValeurs<T>()
        {
            foreach (var value in Enum.GetValues(typeof(T)))
            {
                yield return (T)value;
            }
        }
        #endregion Methods
    }
}
