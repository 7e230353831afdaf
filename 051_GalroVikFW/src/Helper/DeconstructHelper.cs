/*
 * Adds a Deconstruct extension to KeyValuePair so pairs unpack directly, as in foreach (var (key,
 * value) in dictionary).
 */
using System.Collections.Generic;

namespace GalroVik.FW.Helper
{
    public static class DeconstructHelper
    {
        #region Methods

        public static void Deconstruct<T, U>(this KeyValuePair<T, U> kvp, out T t, out U u)
        {
            t = kvp.Key;
            u = kvp.Value;
        }
        #endregion Methods
    }
}
