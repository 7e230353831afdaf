/*
 * Labels geolocation kinds, lists all of them in Enum.GetValues order, and maps some of them to an
 * EnumFormule value.
 */
using MyCore.FW.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumGeolocalisationHelper
{
    public static string GetLibelle(this EnumGeolocalisation geoloc)
    {
        // An undeclared value throws InterneException rather than ArgumentOutOfRangeException.
        return geoloc switch
        {
            EnumGeolocalisation.Aucune => Traduction.rs_GeolocalisationAucune,
            EnumGeolocalisation.Pays => Traduction.rs_GeolocalisationPaysMonde,
            EnumGeolocalisation.Region => Traduction.rs_GeolocalisationRegion,
            EnumGeolocalisation.Departement => Traduction.rs_GeolocalisationDepartement,
            EnumGeolocalisation.CodeDepartement => Traduction.rs_GeolocalisationCodeDepartement,
            EnumGeolocalisation.FranceCommune => Traduction.rs_GeolocalisationCommune,
            EnumGeolocalisation.Herite => Traduction.rs_GeolocalisationHerite,
            _ => throw new InterneException("Autre cas non prévu"),
        };
    }

    public static IEnumerable<EnumGeolocalisation> GetAllEnumChamp()
    {
        foreach (EnumGeolocalisation item in Enum.GetValues(typeof(EnumGeolocalisation)))
        {
            yield return item;
        }
    }

    /// <summary>
    /// Only Pays, Region, Departement and FranceCommune have a formula; Aucune, CodeDepartement,
    /// Herite and any other value give null, so callers must handle a missing formula.
    /// </summary>
    public static EnumFormule? GetEnumFormule(this EnumGeolocalisation geolocalisation)
    {
        return geolocalisation switch
        {
            EnumGeolocalisation.Pays => EnumFormule.NormalizeCountry,
            EnumGeolocalisation.Region => EnumFormule.NormalizeRegion,
            EnumGeolocalisation.Departement => EnumFormule.NormalizeDepartment,
            EnumGeolocalisation.FranceCommune => EnumFormule.NormalizeMunicipality,
            _ => null,
        };
    }
}
