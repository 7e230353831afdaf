/*
 * Builds EnumTri choices from flags: Croissant and Decroissant always appear, SansAucun prepends
 * Aucun, and AvecIndicateur appends more entries.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumTriHelper
    {
        public static IEnumerable<EnumTri> EnumerateAll(bool SansAucun,bool AvecIndicateur,bool FormatPrédéfinie)
        {
            if(SansAucun)
                yield return EnumTri.Aucun;
            yield return EnumTri.Croissant;
            yield return EnumTri.Decroissant;
            if (AvecIndicateur)
            {
                // Only under AvecIndicateur: FormatPrédéfinie true drops Indicateur, keeping
                // FixerValeur and FixerZone.
                if (!FormatPrédéfinie)
                   yield return EnumTri.Indicateur;
                yield return EnumTri.FixerValeur;
                yield return EnumTri.FixerZone;
            }
        }

    }
}
