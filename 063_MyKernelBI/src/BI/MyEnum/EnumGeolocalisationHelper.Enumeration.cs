/*
 * Lazily yields six EnumGeolocalisation values in the order written here, from Pays to Herite;
 * nothing is filtered, so every call returns the same sequence.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumGeolocalisationHelper
    {
        public static IEnumerable<EnumGeolocalisation> EnumerateAll()
        {
            yield return EnumGeolocalisation.Pays;
            yield return EnumGeolocalisation.Region;
            yield return EnumGeolocalisation.Departement;
            yield return EnumGeolocalisation.CodeDepartement;
            yield return EnumGeolocalisation.FranceCommune;
            yield return EnumGeolocalisation.Herite;
        }
    }
}
