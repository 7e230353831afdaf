namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Permet de savoir si un champ d'un MCDDW est un point d'indicateur ou de dimension
    /// </summary>
    public enum EnumQualification
    {
        /// <summary>
        /// Dimension is 0, so it is the default.
        /// </summary>
        Dimension,
        Indicateur,
        // named by Champ and Table, appended
        Mesure,
        CEE,
        Nominale,
        Continue,
        Indicateurs,
        Metrique,
        Nominatif,
        QUALIFIE,
        Texte,
        // qualifications that 066's AgregationVMHelper names
        GrandTotalCategories,
        TotalCategories,
        Quantitative
    }
}
