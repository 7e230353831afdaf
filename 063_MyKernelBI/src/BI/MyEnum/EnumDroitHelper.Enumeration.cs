/*
 * Yields EnumDroit values lazily, with Modification included only when PC is true.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumDroitHelper
    {
        public static IEnumerable<EnumDroit> EnumerateAll(bool PC)
        {
            yield return EnumDroit.Lecture;
            if (PC)
                yield return EnumDroit.Modification;
        }

        /// <summary>
        /// Same as EnumerateAll but always ends with Proprietaire, so PC false gives Lecture then
        /// Proprietaire.
        /// </summary>
        public static IEnumerable<EnumDroit> EnumerateGroupAll(bool PC)
        {
            yield return EnumDroit.Lecture;
            if (PC)
                yield return EnumDroit.Modification;
            yield return EnumDroit.Proprietaire;
        }
    }
}
