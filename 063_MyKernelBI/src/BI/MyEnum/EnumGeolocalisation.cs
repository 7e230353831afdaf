namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// There are gaps in the values, at 2 and 7, so the stored numbers are not consecutive.
    /// </summary>
    public enum EnumGeolocalisation
    {
        Aucune = 0,
        Pays = 1,
        Region = 3,
        Departement = 4,
        CodeDepartement = 5,
        FranceCommune = 6,
        Herite = 8,
        Aucun = 9,
        Commune = 10,
        Monde = 11,
        NomDepartement = 12,
        NumeroDepartement = 13,
        ObjetReferencedType = 14,
        // MyData's geolocation references and conversions.
        Inconnu = 15,
        France = 16,
        Geographique = 17,
        Point = 18,
        ReferenceDonnee = 19,
        Datawarehouse = 20,
        FichierEntreeCP = 21,
        CpVersVille = 22,
        VilleVersCp = 23,
        VilleVersPays = 24,
        LatitudeLongitudeVersPays = 25,
        LatitudeLongitudeVersCommune = 26,
        // A map drill field that goes from the regions to their departments.
        RegionADepartement = 27
    }
}
