using System;
using System.Collections.Generic;
using System.Linq;

namespace MyMessenger.BI.BI.MyEnum
{
    /// <summary>
    /// Every value of an enum type, in the order of their values (called by DonneeFichierHelper.GetDonneeFichiers).
    /// </summary>
    internal static class TypeEnumHelper
    {
        internal static IEnumerable<T> GetEnumIEnumerable<T>(this Type typeEnum) where T : struct, Enum
        {
            return Enum.GetValues(typeEnum).Cast<T>();
        }
    }
}
